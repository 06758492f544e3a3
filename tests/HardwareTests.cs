/*
 * Tests the hardware collectors against machine text built from WMI sections, named sections such
 * as [Battery], [Display] and [UnitInfoExt], GPU dump sections, and registry keys. Each test
 * checks how a collector filters entries, converts units and joins sources. Pnp builds one
 * Win32_PnPEntity section with a fixed manufacturer and the class as its description, so a
 * description shows which class an entry came from.
 */
using System.Linq;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using GARVERA.UnitInfo.Entity;
using Xunit;

public class HardwareTests
{
    static string Pnp(string pnpClass, string id) =>
        Machine.Wmi("Win32_PnPEntity", "PNPClass=" + pnpClass, "Manufacturer=Maker", "Description=" + pnpClass, "PNPDeviceID=" + id);

    [Fact]
    public void EnumPNPDevice_files_each_known_class_and_skips_the_rest()
    {
        // Each known class gets one kept and one dropped entry. IDs starting with SW\, BTHENUM\,
        // ROOT\, HID\ or SWD\ are expected to be left out.
        var hw = Machine.Run(
            Pnp("MEDIA", "HDAUDIO\\FUNC_01") + Pnp("MEDIA", "SW\\{96E080C7}") +
            Pnp("Bluetooth", "USB\\VID_8087") + Pnp("Bluetooth", "BTHENUM\\{0000}") +
            Pnp("Camera", "USB\\VID_04F2") + Pnp("Image", "USB\\VID_04F3") +
            Pnp("MTD", "PCI\\VEN_10EC") + Pnp("SmartCardReader", "USB\\VID_0BDA") +
            Pnp("Biometric", "USB\\VID_06CB") + Pnp("Biometric", "ROOT\\WINBIO") +
            Pnp("Mouse", "ACPI\\ELAN0672") + Pnp("Mouse", "HID\\VID_17EF") +
            Pnp("Display", "PCI\\VEN_8086&DEV_9A49") + Pnp("Display", "SWD\\REMOTEDISPLAY") +
            Pnp("Keyboard", "ACPI\\PNP0303") + Pnp("camera", "USB\\VID_0001") +
            Machine.Wmi("Win32_PnPEntity", "PNPClass=Camera", "PNPDeviceID=USB\\VID_5986"),
            "Query_HW_EnumPNPDevice").product_hardware_subject;
        Assert.Equal("HDAUDIO\\FUNC_01", Assert.Single(hw.audio_info).device_instanced_path);
        Assert.Equal("USB\\VID_8087", Assert.Single(hw.bluetooth_info).device_instanced_path);
        // Camera and Image both count as cameras. The lowercase camera entry is left out, so class
        // names match by case, and the bare last entry keeps a null description because its
        // section lists none.
        Assert.Equal(new[] { "Camera", "Image", null }, hw.camera_info.Select(x => x.device_description));
        Assert.Equal(new[] { "MTD", "SmartCardReader" }, hw.cardreader_info.Select(x => x.device_description));
        Assert.Equal("USB\\VID_06CB", Assert.Single(hw.fingerprint_info).device_instanced_path);
        Assert.Equal("ACPI\\ELAN0672", Assert.Single(hw.touchpad_info).device_instanced_path);
        // Display devices go to gpu_info as plain HWBase data; the SWD\ remote display is dropped.
        var gpu = Assert.Single(hw.gpu_info);
        Assert.Equal(("Maker", "Display", "PCI\\VEN_8086&DEV_9A49"), (gpu.vendor, gpu.device_description, gpu.device_instanced_path));
    }

    [Theory]
    [InlineData("GenuineIntel", "Intel")]
    [InlineData("AuthenticAMD", "Amd")]
    public void CPUInfo_reads_the_processor_and_ExtraCPU_names_the_platform(string vendor, string platform)
    {
        var info = Machine.Run(Machine.Wmi("Win32_Processor", "Manufacturer=" + vendor, "Name=Core i7-1165G7", "CurrentClockSpeed=2803",
            "NumberOfLogicalProcessors=8", "NumberOfCores=4", "L2CacheSize=5120", "L3CacheSize=12288", "Family=198", "Stepping=1",
            "Revision=35841", "Caption=Intel64 Family 6"), "Query_HW_CPUInfo", "Query_Ext_ExtraCPU");
        var cpu = Assert.Single(info.product_hardware_subject.cpu_info);
        Assert.Equal((vendor, "Core i7-1165G7", "Core i7-1165G7", "35841", "Intel64 Family 6"),
            (cpu.vendor, cpu.cpu_name, cpu.cpu_specification, cpu.cpu_revision, cpu.cpu_model_ext));
        Assert.Equal((2803, 8, 4, 5120, 12288, 198, 1),
            (cpu.cpu_frequency, cpu.cpu_logical_processors, cpu.cpu_core, cpu.cpu_l2_cache, cpu.cpu_l3_cache, cpu.cpu_family, cpu.cpu_stepping));
        Assert.Equal(platform, info.test_machine_setting.platform);
    }

    [Fact]
    public void NetWorkInfo_files_physical_adapters_by_their_interface_type()
    {
        // Uses the host's real interfaces; First throws unless the host has both an Ethernet and a
        // loopback interface.
        var interfaces = NetworkInterface.GetAllNetworkInterfaces();
        string ethernet = interfaces.First(x => x.NetworkInterfaceType == NetworkInterfaceType.Ethernet).Id;
        string loopback = interfaces.First(x => x.NetworkInterfaceType == NetworkInterfaceType.Loopback).Id;
        // The adapter GUID is matched against NetworkInterface.Id to learn the interface type.
        string Adapter(string physical, string guid, string pnp) => Machine.Wmi("Win32_NetworkAdapter", "PhysicalAdapter=" + physical,
            "Manufacturer=Intel", "Description=" + pnp, "MACAddress=00:1A:2B:3C:4D:5E", "GUID=" + guid, "PNPDeviceID=" + pnp);
        // Four adapters: a physical Ethernet adapter on PCI, a physical loopback on USB, a
        // non-physical one and a root-enumerated one.
        var hw = Machine.Run(Adapter("True", ethernet, "PCI\\VEN_8086&DEV_15FB") + Adapter("True", loopback, "USB\\VID_0BDA") +
            Adapter("False", ethernet, "PCI\\VEN_1AF4") + Adapter("True", ethernet, "ROOT\\NET\\0000"),
            "Query_HW_NetWorkInfo").product_hardware_subject;
        // Ethernet goes to lan_info and the loopback-typed adapter to wwan_info; the non-physical
        // and ROOT\NET adapters are dropped. Nothing is wireless, so wlan_info stays empty.
        var lan = Assert.Single(hw.lan_info);
        Assert.Equal(("Intel", "PCI\\VEN_8086&DEV_15FB"), (lan.vendor, lan.device_instanced_path));
        Assert.Equal("USB\\VID_0BDA", Assert.Single(hw.wwan_info).device_instanced_path);
        Assert.Empty(hw.wlan_info);
    }

    [Theory]
    [InlineData(0, MemoryDualChannel.Unknown, "Unknown", 0, 0)]
    [InlineData(1, MemoryDualChannel.No, "Single", 8, 3200)]
    [InlineData(2, MemoryDualChannel.Yes, "Dual", 24, 2933)]
    public void RAMInfo_lists_modules_in_GiB_and_Ext_RAM_sums_them(int modules, MemoryDualChannel mode, string channel, int total, int minFrequency)
    {
        // Module speeds 3200 and 2933 with 8 GiB and 16 GiB given in bytes; Take picks the first n
        // modules for each case.
        var ini = new[] { ("3200", "8589934592"), ("2933", "17179869184") }.Take(modules)
            .Select(x => Machine.Wmi("Win32_PhysicalMemory", "Manufacturer=Samsung", "Description=Physical Memory", "Speed=" + x.Item1, "Capacity=" + x.Item2));
        var info = Machine.Run(string.Concat(ini), "Query_HW_RAMInfo", "Query_Ext_RAM");
        Assert.Equal(new[] { 8, 16 }.Take(modules), info.product_hardware_subject.ram_info.Select(x => x.ram_capacity));
        var extra = info.test_machine_setting;
        // Two modules give 8 + 16 = 24 GiB, min(3200, 2933) = 2933 and Dual. One module gives
        // Single. No modules give Unknown and zeros.
        Assert.Equal((mode, channel, total, minFrequency), (extra.memory_channel_mode_key, extra.ram_channel, extra.ram_total_capacity, extra.ram_min_frequency));
    }

    [Fact]
    public void DiskInfo_joins_physical_disks_to_disks_by_location()
    {
        const string Storage = "[ROOT\\microsoft\\windows\\storage:";
        // Three physical disks and two MSFT_Disk rows, the rows listed in reverse, so the join
        // must go by Location rather than by order.
        var hw = Machine.Run(
            Storage + "MSFT_PhysicalDisk]\nDeviceId=0\nManufacturer=\nFriendlyName=SAMSUNG MZVLB512\nMediaType=4\nBusType=17\nSize=512110190592\nPhysicalLocation=Bus 0\nSpindleSpeed=0\n" +
            Storage + "MSFT_PhysicalDisk]\nDeviceId=1\nManufacturer=Seagate\nFriendlyName=ST1000LM035\nMediaType=3\nBusType=11\nSize=1000204886016\nPhysicalLocation=Bus 1\nSpindleSpeed=5400\n" +
            Storage + "MSFT_PhysicalDisk]\nDeviceId=2\nFriendlyName=Msft Virtual Disk\nMediaType=0\nBusType=15\nSize=0\n" +
            Storage + "MSFT_Disk]\nNumber=1\nLocation=Bus 1\nPath=\\\\?\\scsi#disk&ven_st#4&3c4d#{53f56307}\nIsSystem=False\n" +
            Storage + "MSFT_Disk]\nNumber=0\nLocation=Bus 0\nPath=\\\\?\\scsi#disk&ven_nvme#4&1a2b#{53f56307}\nIsSystem=True\n",
            "Query_HW_DiskInfo").product_hardware_subject;
        // Results follow the MSFT_PhysicalDisk order, and the virtual disk is listed even without
        // an MSFT_Disk.
        Assert.Equal(3, hw.disk_info.Count);
        var ssd = hw.disk_info[0];
        // An empty Manufacturer falls back to FriendlyName. The path drops the \\?\ prefix and
        // turns each # into \. IsSystem=True gives IsPrimeStorage.Yes, and disk_prm is the
        // SpindleSpeed, here 0.
        Assert.Equal(("SAMSUNG MZVLB512", StorageType.SSD, StorageInterface.NVMe, 512110190592L, "scsi\\disk&ven_nvme\\4&1a2b\\{53f56307}", IsPrimeStorage.Yes, 0),
            (ssd.vendor, ssd.disk_type_key, ssd.device_interface_key, ssd.raw_device_capacity, ssd.device_instanced_path, ssd.location, ssd.disk_prm));
        var hdd = hw.disk_info[1];
        // A set Manufacturer is kept, MediaType 3 and BusType 11 read as HDD and SATA, and the
        // 5400 spindle speed becomes disk_prm.
        Assert.Equal(("Seagate", StorageType.HDD, StorageInterface.SATA, IsPrimeStorage.No, 5400),
            (hdd.vendor, hdd.disk_type_key, hdd.device_interface_key, hdd.location, hdd.disk_prm));
        // With no Manufacturer at all, the name still comes from FriendlyName. A missing
        // PhysicalLocation reads as empty, and with no joined MSFT_Disk the path stays null.
        Assert.Equal(("Msft Virtual Disk", "", (string)null), (hw.disk_info[2].vendor, hw.disk_info[2].PhysicalLocation, hw.disk_info[2].device_instanced_path));
    }

    [Fact]
    public void BatteryInfo_reads_every_battery()
    {
        // Batteries come from [Battery] sections, not WMI, and Manufacture maps to vendor.
        var batteries = Machine.Run("[Battery]\nManufacture=SMP\nName=5B10W51867\nChemistry=LiP\nDesignedCapacity=50500\nFullChargedCapacity=48120\n" +
            "[Battery]\nManufacture=Sunwoda\nName=L20M3P71\nChemistry=LiON\nDesignedCapacity=45000\nFullChargedCapacity=44010\n",
            "Query_HW_BatteryInfo").product_hardware_subject.battery_info;
        Assert.Equal(2, batteries.Count);
        Assert.Equal(("SMP", "5B10W51867", "LiP", 50500, 48120), (batteries[0].vendor, batteries[0].name, batteries[0].chemistry,
            batteries[0].design_capacity, batteries[0].full_charged_capacity));
        Assert.Equal(("Sunwoda", 44010), (batteries[1].vendor, batteries[1].full_charged_capacity));
    }

    [Fact]
    public void MonitorInfo_reads_each_adapter_monitor_with_its_EDID()
    {
        const string Class = "{4d36e96e-e325-11ce-bfc1-08002be10318}";
        // The DISPLAY enum key that EDIDParser reads. One instance has the wrong Driver index; the
        // other ends in \0001, which matches the DeviceID tail.
        var model = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Enum\\DISPLAY\\LEN40A0");
        model.CreateSubKey("5&other").SetValue("Driver", Class + "\\0009");
        var instance = model.CreateSubKey("4&1fd5d9c&0&uid265988");
        instance.SetValue("Driver", Class + "\\0001");
        var edid = new byte[128];
        // Only bytes 21 and 22 are read; 31 by 17 cm becomes the 13.9 in diagonal asserted below.
        edid[21] = 31;
        edid[22] = 17;
        instance.CreateSubKey("Device Parameters").SetValue("EDID", edid);
        // One [Display] section per monitor, with its adapter, DeviceID, removable flag and
        // current mode.
        string Display(string adapter, string id, string removable, string mode) =>
            $"[Display]\nAdapter={adapter}\nAdapterString=GPU\nMonitor=Monitor {id}\nDeviceID=MONITOR\\{id}\\{Class}\\0001\nRemovable={removable}\n{mode}\n";
        var lcds = Machine.Run(Display("\\\\.\\DISPLAY1", "LEN40A0", "False", "Width=1920\nHeight=1080\nFrequency=60") +
            Display("\\\\.\\DISPLAY2", "DELA0FE", "True", "Width=2560\nHeight=1440\nFrequency=75"),
            "Query_HW_MonitorInfo").product_hardware_subject.lcd_info;
        Assert.Equal(2, lcds.Count);
        var builtin = lcds[0];
        // Vendor is the first three characters of the model. Path and size come from the matched
        // registry instance, and Removable=False gives BUILTIN.
        Assert.Equal(("LEN", "Monitor LEN40A0", "DISPLAY\\LEN40A0\\4&1fd5d9c&0&uid265988", 13.9, 31, 17, "1920*1080", 60, LCDLocation.BUILTIN),
            (builtin.vendor, builtin.device_description, builtin.device_instanced_path, builtin.lcd_size, builtin.lcd_physical_width,
            builtin.lcd_physical_height, builtin.lcd_resolution, builtin.lcd_frequency, builtin.location));
        var external = lcds[1];
        // The second model has no registry key, so its path stays empty and its size 0, while the
        // mode and removable flag still fill it.
        Assert.Equal(("DEL", "", 0.0, "2560*1440", 75, LCDLocation.EXTERNAL),
            (external.vendor, external.device_instanced_path, external.lcd_size, external.lcd_resolution, external.lcd_frequency, external.location));
    }

    [Fact]
    public void DisplayInfo_GPUZ_replaces_the_PNP_display_entries_with_the_dump()
    {
        // Builds one dump card; the path is assembled from vendorid, deviceid, subsysid and
        // subvendorid.
        string Card(string vendorId, string deviceId, string memory) =>
            $"[GPU-Z]\nvendor=V{vendorId}\ncardname=Card {deviceId}\nvendorid={vendorId}\ndeviceid={deviceId}\nsubsysid=380A\nsubvendorid=17AA\n" +
            $"memsize={memory}\nmemvendor=Samsung\nclockgpudefault=1395\nclockgpuboostdefault=1575\nmembuswidth=64\nmembandwidth=80.5\n";
        // The PnP display entry and the UMA hardware ID share their vendor and device IDs with the
        // first card.
        var gpus = Machine.Run(Pnp("Display", "PCI\\VEN_8086&DEV_9A49\\3&1158") + "[UnitInfoExt]\nUMA_HWID=PCI\\VEN_8086&DEV_9A49\n" +
            Card("8086", "9A49", "128") + Card("10DE", "1F9D", "2048"),
            "Query_HW_EnumPNPDevice", "Query_HW_DisplayInfo_GPUZ").product_hardware_subject.gpu_info;
        // The count is two, not three: the dump's cards replace the PnP display entry instead of
        // adding to it.
        Assert.Equal(2, gpus.Count);
        var uma = gpus[0];
        // The path is PCI\VEN_<vendorid>&DEV_<deviceid>&SUBSYS_<subsysid><subvendorid>. The
        // memory, clock, bus-width and bandwidth fields come straight from the card, and the ID
        // match makes it UMA.
        Assert.Equal(("V8086", "Card 9A49", "PCI\\VEN_8086&DEV_9A49&SUBSYS_380A17AA", 128, "Samsung", GPUType.UMA, 1575, 1395, 64, 80.5),
            (uma.vendor, uma.device_description, uma.device_instanced_path, uma.vram_size, uma.vram, uma.gpu_location_key,
            uma.gpu_boost_frequence, uma.gpu_frequence, uma.gpu_bus_width, uma.gpu_band_width));
        // The card that matches no UMA ID is typed NVIDIA.
        Assert.Equal(("PCI\\VEN_10DE&DEV_1F9D&SUBSYS_380A17AA", GPUType.NVIDIA), (gpus[1].device_instanced_path, gpus[1].gpu_location_key));
    }
}
