/*
 * Collects hardware inventory into product_hardware_subject, mostly through WMI queries via
 * QueryInfo. PnP devices are routed by PNPClass to per-class handlers that take (manufacturer,
 * description, device ID) and filter on the ID prefix. Monitors come from native display
 * enumeration plus EDID parsing, batteries from a native struct array, and GPUs from an external
 * dump tool. Registration order is run order: Query_HW_DisplayInfo_GPUZ runs after the PnP pass
 * and clears the GPU list, so when the tool exists its entries replace DisplayInitInstance's. Disk
 * details come from two queries joined by location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using GARVERA.UnitInfo.Entity;
using GARVERA.UnitInfo.Helper;

namespace GARVERA.UnitInfo
{
    public partial class UnitInfoHelper
    {
        /// <summary>
        /// Handlers read parm positionally: [0] manufacturer, [1] description, [2] PnP device ID;
        /// the filters look only at [2].
        /// </summary>
        delegate void QuerierInstance(params string[] parm);
        Dictionary<string, QuerierInstance> DeviceInitDispatcher;
        void InitHWInfoSet()
        {
            this.UnitInfo.product_hardware_subject = new HWInfo();
            // Keys must match PNPClass exactly under the default case-sensitive comparer; two
            // classes share the camera handler and two share the card-reader handler.
            DeviceInitDispatcher = new Dictionary<string, QuerierInstance>()
            {
                { "MEDIA", AudioInitInstance },
                { "Bluetooth", BTInitInstance },
                { "Camera", CameraInitInstance },
                { "Image", CameraInitInstance },
                { "MTD", CardReaderInitInstance },
                { "SmartCardReader", CardReaderInitInstance },
                { "Biometric", FingerPrintInitInstance },
                { "Mouse", TouchpadInitInstance },
                { "Display", DisplayInitInstance },
            };
            RegCollectorHandlerDelegate(Query_HW_EnumPNPDevice);
            RegCollectorHandlerDelegate(Query_HW_CPUInfo);
            RegCollectorHandlerDelegate(Query_HW_NetWorkInfo);
            RegCollectorHandlerDelegate(Query_HW_RAMInfo);
            RegCollectorHandlerDelegate(Query_HW_DiskInfo);
            RegCollectorHandlerDelegate(Query_HW_MonitorInfo);
            RegCollectorHandlerDelegate(Query_HW_BatteryInfo);
            RegCollectorHandlerDelegate(Query_HW_DisplayInfo_GPUZ);

        }
        /// <summary>
        /// The dump tool is looked up in the directory of the executing assembly.
        /// </summary>
        string GPUZ => Path.Combine(DllDir, "GPU.exe");
        void Query_HW_EnumPNPDevice()
        {
            QueryInfo("win32_pnpentity", Mo =>
            {
                string PNPClass = Mo?.GetPropertyValue("PNPClass")?.ToString();
                // Devices whose class has no handler are ignored.
                if (!string.IsNullOrWhiteSpace(PNPClass) && DeviceInitDispatcher.ContainsKey(PNPClass))
                {
                    // A missing Manufacturer or Description is handed on as null.
                    DeviceInitDispatcher?[PNPClass](Mo["Manufacturer"]?.ToString(), Mo["Description"]?.ToString(), Mo["PNPDeviceID"].ToString());
                }
            });
        }
        void Query_HW_CPUInfo()
        {
            QueryInfo("Win32_Processor", MO =>
            {
                // One entry per processor object; a missing or non-numeric count or size becomes
                // 0, and cpu_name and cpu_specification both take Name.
                var cpu = new CPUInfo()
                {
                    vendor = MO["Manufacturer"]?.ToString(),
                    cpu_name = MO["Name"]?.ToString(),
                    cpu_specification = MO["Name"]?.ToString(),
                    cpu_frequency = int.TryParse(MO["CurrentClockSpeed"]?.ToString(), out var tmp) ? tmp : 0, //MHz
                    cpu_logical_processors = int.TryParse(MO["NumberOfLogicalProcessors"]?.ToString(), out tmp) ? tmp : 0,//Thread
                    cpu_core = int.TryParse(MO["NumberOfCores"]?.ToString(), out tmp) ? tmp : 0,
                    cpu_l3_cache = int.TryParse(MO["L3CacheSize"]?.ToString(), out tmp) ? tmp : 0,
                    cpu_l2_cache = int.TryParse(MO["L2CacheSize"]?.ToString(), out tmp) ? tmp : 0,
                    cpu_family = int.TryParse( MO["Family"]?.ToString(), out tmp) ? tmp : 0,
                    cpu_stepping = int.TryParse( MO["Stepping"]?.ToString(), out tmp) ? tmp : 0,
                    cpu_revision = MO["Revision"]?.ToString(),
                    cpu_model_ext = MO["Caption"]?.ToString()
                };
                this.UnitInfo.product_hardware_subject.cpu_info.Add(cpu);
            });
        }
        void Query_HW_NetWorkInfo()
        {
            //Query Adapter Info
            QueryInfo("Win32_NetworkAdapter", MO =>
            {
                // An adapter is kept only if WMI marks it physical, it has MAC, GUID and PnP ID
                // values, and the PnP ID starts with USB or PCI; the return ends only this
                // adapter's callback.
                if (MO["PhysicalAdapter"].ToString().Equals("True", StringComparison.OrdinalIgnoreCase) &&
                MO["MACAddress"] != null && MO["GUID"] != null &&
                MO["PNPDeviceID"] != null)
                {
                    string PNPText = MO["PNPDeviceID"].ToString();
                    if (!PNPText.StartsWith("USB", StringComparison.OrdinalIgnoreCase) &&
                    !PNPText.StartsWith("PCI", StringComparison.OrdinalIgnoreCase))
                        return;
                    foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // The .NET interface whose Id begins with the adapter GUID decides the
                        // list: the five Ethernet types go to LAN, 802.11 goes to WLAN, and every
                        // other type goes to WWAN.
                        if (nic.Id.StartsWith(MO["GUID"].ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            switch (nic.NetworkInterfaceType)
                            {
                                case NetworkInterfaceType.Ethernet:
                                case NetworkInterfaceType.Ethernet3Megabit:
                                case NetworkInterfaceType.FastEthernetT:
                                case NetworkInterfaceType.FastEthernetFx:
                                case NetworkInterfaceType.GigabitEthernet:
                                    this.UnitInfo.product_hardware_subject.lan_info.Add(new HWBase() { vendor = MO?["Manufacturer"].ToString(), device_description = MO?["Description"].ToString(), device_instanced_path = PNPText });
                                    break;
                                case NetworkInterfaceType.Wireless80211:
                                    this.UnitInfo.product_hardware_subject.wlan_info.Add(new HWBase() { vendor = MO?["Manufacturer"].ToString(), device_description = MO?["Description"].ToString(), device_instanced_path = PNPText });
                                    break;
                                default:
                                    this.UnitInfo.product_hardware_subject.wwan_info.Add(new HWBase() { vendor = MO?["Manufacturer"].ToString(), device_description = MO?["Description"].ToString(), device_instanced_path = PNPText });
                                    break;
                            }
                        }
                    }
                }
            });
        }
        void DisplayInitInstance(params string[] parm)
        {
            //GPU-Only Set PCI
            if (string.IsNullOrWhiteSpace(parm[2]) ||
            !parm[2].StartsWith("PCI"))
                return;
            this.UnitInfo.product_hardware_subject.gpu_info.Add(new GPUInfo()
            {
                vendor = parm[0],
                device_description = parm[1],
                device_instanced_path = parm[2]
            });
        }
        void Query_HW_DisplayInfo_GPUZ()
        {
            // Without the tool, the PnP-derived GPU entries are kept as they are.
            if (!File.Exists(GPUZ))
                return;
            this.UnitInfo.product_hardware_subject.gpu_info?.Clear();
            var uma_hwid = string.Empty;
            // Buffer of capacity 40 for GetUMA_HWID to fill; when that call returns false,
            // uma_hwid stays empty and no card is marked UMA.
            StringBuilder UMAHWID_SB = new StringBuilder("", 40);
            if (GetUMA_HWID(UMAHWID_SB))
                uma_hwid = UMAHWID_SB.ToString();
            var Text_File_path = Path.GetTempFileName();
            OutputInfoHandler?.Invoke("Export GPU Info to -> " + Text_File_path);
            // The tool runs hidden with "-dump <temp path>" and is awaited, then a further 500 ms
            // pause follows before the file is read.
            using (var GPUZProcess = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
            {
                FileName = GPUZ,
                Arguments = "-dump \"" + Text_File_path + "\"",
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            }))
                GPUZProcess.WaitForExit();
            System.Threading.Thread.Sleep(500);
            var xmlDoc = new XmlDocument();
            // With no resolver, loading fetches no external DTD or entity.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Text_File_path);
            File.Delete(Text_File_path);
            var xmlNodes = xmlDoc.SelectNodes("/gpuz_dump/card");
            if (xmlNodes == null || xmlNodes.Count <= 0)
                return;
            foreach (XmlNode node in xmlNodes)
            {
                // Rebuilds a PnP-style ID from the dump so it can be prefix-compared with the UMA
                // ID: vendorid A, deviceid B, subsysid C and subvendorid D give
                // PCI\VEN_A&DEV_B&SUBSYS_CD.
                string inst_path = "PCI\\VEN_" + node.GetNodeValue("vendorid") +
                "&DEV_" + node.GetNodeValue("deviceid") +
                "&SUBSYS_" + node.GetNodeValue("subsysid") + node.GetNodeValue("subvendorid");
                // A card counts as UMA only when the UMA ID is known and is a case-insensitive
                // prefix of the built path; every other card is typed NVIDIA.
                bool uma = !string.IsNullOrWhiteSpace(uma_hwid) && inst_path.StartsWith(uma_hwid, StringComparison.OrdinalIgnoreCase);
                this.UnitInfo.product_hardware_subject.gpu_info.Add(new GPUInfo()
                {
                    vendor = node.GetNodeValue("vendor"),
                    device_description = node.GetNodeValue("cardname"),
                    device_instanced_path = inst_path,
                    vram_size = node.GetNodeIntValue("memsize"),
                    vram = node.GetNodeValue("memvendor"),
                    gpu_location_key = uma ? GPUType.UMA : GPUType.NVIDIA,
                    gpu_boost_frequence = node.GetNodeIntValue("clockgpuboostdefault"),
                    gpu_frequence = node.GetNodeIntValue("clockgpudefault"),
                    gpu_bus_width = node.GetNodeIntValue("membuswidth"),
                    gpu_band_width = node.GetNodeDoubleValue("membandwidth")
                });
            }
        }
        void ParseDxDiagInfo()
        {
            var TempFile = Path.GetTempFileName();
            // DxDiag exports its report as XML into the temp file, and the wait is capped at
            // 600000 ms, ten minutes.
            System.Diagnostics.Process.Start("DxDiag.exe", "/whql:on /x \"" + TempFile + "\"").WaitForExit(600000);
            // GetTempFileName already creates the file, so it is empty when DxDiag wrote nothing.
            if (!File.Exists(TempFile) || new FileInfo(TempFile).Length == 0) return;
            LoadXmlData(TempFile);
        }
        void LoadXmlData(string XmlFile)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(XmlFile);
            var xmlNodes = xmlDoc.SelectNodes("/DxDiag/DisplayDevices/DisplayDevice");
            if (xmlNodes == null || xmlNodes.Count <= 0)
                return;
            foreach (XmlNode node in xmlNodes)
            {
                // Entries are appended without clearing gpu_info; removing "Enum\" from DeviceKey
                // leaves the device path that follows it.
                this.UnitInfo.product_hardware_subject.gpu_info.Add(new GPUInfo()
                {
                    vendor = node.GetNodeValue("Manufacturer"),
                    device_description = node.GetNodeValue("CardName"),
                    device_instanced_path = node.GetNodeValue("DeviceKey").Replace("Enum\\", ""),
                    vram_size = node.GetNodeIntValue("DedicatedMemory")
                });
            }
        }
        void TouchpadInitInstance(params string[] parm)
        {
            // Mouse-class devices are kept only when the ID does not start with HID.
            if (!parm[2].StartsWith("HID", StringComparison.OrdinalIgnoreCase))
            {
                this.UnitInfo.product_hardware_subject.touchpad_info.Add(new HWBase() { vendor = parm[0], device_description = parm[1], device_instanced_path = parm[2] });
            }
        }
        void FingerPrintInitInstance(params string[] parm)
        {
            // Devices whose ID starts with ROOT are not recorded as fingerprint readers.
            if (!parm[2].StartsWith("ROOT", StringComparison.OrdinalIgnoreCase))
            {
                this.UnitInfo.product_hardware_subject.fingerprint_info.Add(new HWBase() { vendor = parm[0], device_description = parm[1], device_instanced_path = parm[2] });
            }
        }
        void CardReaderInitInstance(params string[] parm)
        {
            this.UnitInfo.product_hardware_subject.cardreader_info.Add(new HWBase() { vendor = parm[0], device_description = parm[1], device_instanced_path = parm[2] });
        }
        void CameraInitInstance(params string[] parm)
        {
            this.UnitInfo.product_hardware_subject.camera_info.Add(new HWBase() { vendor = parm[0], device_description = parm[1], device_instanced_path = parm[2] });
        }
        void BTInitInstance(params string[] parm)
        {
            // Only USB-enumerated Bluetooth devices are recorded.
            if (parm[2].StartsWith("USB", StringComparison.OrdinalIgnoreCase))
            {
                this.UnitInfo.product_hardware_subject.bluetooth_info.Add(new HWBase() { vendor = parm[0], device_description = parm[1], device_instanced_path = parm[2] });
            }
        }
        void AudioInitInstance(params string[] parm)
        {
            // Media devices whose ID starts with "SW" (case-sensitive) are skipped.
            if (!parm[2].StartsWith("SW"))
            {
                this.UnitInfo.product_hardware_subject.audio_info.Add(new HWBase() { vendor = parm[0], device_description = parm[1], device_instanced_path = parm[2] });
            }
        }
        void Query_HW_RAMInfo()
        {
            QueryInfo("Win32_PhysicalMemory", MO =>
            {
                // Capacity in bytes is reduced to whole GiB by integer division, so 8589934592
                // becomes 8 and a module under 1 GiB becomes 0; a non-numeric speed becomes 0.
                this.UnitInfo.product_hardware_subject.ram_info.Add(new RamInfo()
                {
                    vendor = MO?["Manufacturer"].ToString(),
                    device_description = MO?["Description"].ToString(),
                    ram_frequency = int.TryParse(MO?["Speed"].ToString(), out int speed) ? speed : 0,
                    ram_capacity = (int)(long.TryParse(MO?["Capacity"].ToString(), out long capacity) ? capacity / 1024 / 1024 / 1024 : 0)
                });
            });
        }
        void Query_HW_DiskInfo()
        {
            // First pass makes one DiskInfo per physical disk. Vendor falls back to FriendlyName
            // when Manufacturer is blank. MediaType and BusType go through Enum.TryParse, which
            // accepts a member name or a number and gives Unknown on failure.
            QueryInfo("ROOT\\microsoft\\windows\\storage", "MSFT_PhysicalDisk", MO =>
            {
                this.UnitInfo.product_hardware_subject.disk_info.Add(new DiskInfo()
                {
                    vendor = string.IsNullOrWhiteSpace(MO["Manufacturer"]?.ToString()) ? MO["FriendlyName"]?.ToString() : MO["Manufacturer"].ToString(),
                    disk_type_key = Enum.TryParse<StorageType>(MO["MediaType"].ToString(), out var mediaType) ? mediaType : StorageType.Unknown,
                    device_description = MO["FriendlyName"].ToString(),
                    device_interface_key = Enum.TryParse<StorageInterface>(MO["BusType"].ToString(), out var busType) ? busType : StorageInterface.Unknown,
                    raw_device_capacity = long.TryParse(MO["Size"].ToString(), out long size) ? size : 0L,
                    PhysicalLocation = MO["PhysicalLocation"]?.ToString() ?? "",
                });
            });
            // Second pass joins each logical disk to every physical entry whose PhysicalLocation
            // equals its Location; entries with no match keep path, system flag and rotation rate
            // at their defaults.
            QueryInfo("ROOT\\microsoft\\windows\\storage", "MSFT_Disk", MO =>
            {
                this.UnitInfo.product_hardware_subject.disk_info.ForEach(x =>
                {
                    if(x.PhysicalLocation.Equals(MO["Location"]?.ToString()))
                    {
                        // The \\?\ prefix is removed and each '#' becomes '\', so
                        // \\?\scsi#disk#1&x#{g} becomes scsi\disk\1&x\{g}.
                        x.device_instanced_path = MO["Path"]?.ToString().Replace("\\\\?\\", "").Replace('#','\\');
                        x.location = MO["IsSystem"].ToString().Equals("True") ? IsPrimeStorage.Yes : IsPrimeStorage.No;
                        // Rotation rate is queried only for HDD entries with a numeric disk
                        // Number; all others get 0.
                        x.disk_prm = (x.disk_type_key == StorageType.HDD && int.TryParse(MO["Number"]?.ToString(),out var DiskNumber)) ? DiskInfoHelper.GetMediaRotationRate(DiskNumber) : 0;
                    }
                });
            });
        }
        void Query_HW_MonitorInfo()
        {
            DISPLAY_DEVICE DispDevice = new DISPLAY_DEVICE();
            // cb must hold the struct size before the native call; it is set once and the struct
            // is reused by ref on every iteration.
            DispDevice.cb = Marshal.SizeOf(DispDevice);
            uint iDevNum = 0;
            // The index is post-incremented inside the call, so a continue still moves on to the
            // next adapter; the loop ends when the call returns false.
            while (NativeAPI.EnumDisplayDevicesW(null, iDevNum++, ref DispDevice, 0))
            {
                if (string.IsNullOrWhiteSpace(DispDevice.DeviceName) || !DispDevice.StateFlags.HasFlag(DisplayDeviceStateFlags.Device_Active))
                    continue;
                DISPLAY_DEVICE Monitordev = new DISPLAY_DEVICE();
                Monitordev.cb = Marshal.SizeOf(Monitordev);
                uint iMonitorNum = 0;
                // Passing the adapter name enumerates the monitors attached to that adapter.
                while (NativeAPI.EnumDisplayDevicesW(DispDevice.DeviceName, iMonitorNum++, ref Monitordev, 0))
                {
                    if (string.IsNullOrWhiteSpace(Monitordev.DeviceID) || string.IsNullOrWhiteSpace(Monitordev.DeviceName))
                        continue;
                    DEVMODE devMode = new DEVMODE();
                    devMode.dmSize = (short)Marshal.SizeOf(devMode);
                    // Refresh rate and resolution come from the adapter's current mode, so every
                    // monitor on one adapter gets the same values.
                    NativeAPI.EnumDisplaySettingsW(DispDevice.DeviceName, 
                        DisplayDeviceEnumFlags.ENUM_CURRENT_SETTINGS, ref devMode);
                    using (EDIDParser monitorInfo = new EDIDParser(Monitordev.DeviceID))
                    {
                        // Vendor is the first three characters of EDID_Model, resolution is
                        // written as width*height such as 1920*1080, and a monitor flagged
                        // Removable is EXTERNAL, otherwise BUILTIN.
                        this.UnitInfo.product_hardware_subject.lcd_info.Add(new LCDInfo()
                        {
                            vendor = monitorInfo.EDID_Model.Substring(0, 3),
                            device_description = Monitordev.DeviceString,
                            device_instanced_path = monitorInfo.EDID_InstanceID,
                            lcd_frequency = devMode.dmDisplayFrequency,
                            lcd_size = monitorInfo.EDID_PhysicalSize,
                            lcd_physical_width = monitorInfo.EDID_PhysicalSizeWidth,
                            lcd_physical_height = monitorInfo.EDID_PhysicalSizeHeight,
                            lcd_resolution = $"{devMode.dmPelsWidth}*{devMode.dmPelsHeight}",
                            location = Monitordev.StateFlags.HasFlag(DisplayDeviceStateFlags.Removable) ? LCDLocation.EXTERNAL : LCDLocation.BUILTIN,
                        });
                    }
                }
            }
        }
        void Query_HW_BatteryInfo()
        {
            // Room for at most four battery structs in unmanaged memory.
            int BattCnt = 4;
            IntPtr pBat = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(BatInfo)) * BattCnt);
            // The native call returns how many structs it filled; only that many are read, each at
            // offset i times the struct size.
            int BattFilledCnt = GetBatteryInfoEx(pBat, BattCnt);
            for (int i = 0; i < BattFilledCnt; i++)
            {
                IntPtr BatPtr = new IntPtr(pBat.ToInt64() + Marshal.SizeOf(typeof(BatInfo)) * i);
                BatInfo Batterystruct = (BatInfo)Marshal.PtrToStructure(BatPtr, typeof(BatInfo));
                this.UnitInfo.product_hardware_subject.battery_info.Add(new BatteryInfo()
                {
                    vendor = Batterystruct.Manufacture,
                    name = Batterystruct.Name,
                    chemistry = Batterystruct.Chemistry,
                    design_capacity = (int)Batterystruct.DesignedCapacity,
                    full_charged_capacity = (int)Batterystruct.FullChargedCapacity
                });
            }
            // The unmanaged buffer is released once every filled struct has been copied into a
            // managed object.
            Marshal.FreeHGlobal(pBat);
        }
    }
}
