/*
 * Checks the software collectors of GetInfo by giving each one WMI instances in the machine file,
 * or registry values, and asserting on product_software_subject. Driver builds one
 * Win32_PnPSignedDriver instance, and Drivers joins four of them for the driver and firmware tests
 * to share. The OS and app tests write registry keys and then call Machine.Run with an empty
 * machine file. Each test maps only the collector under test to true.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class SoftwareTests
{
    /// <summary>
    /// Every driver gets the same version, date and manufacturer, so entries differ only in name,
    /// INF file, signature flag, signer and device class.
    /// </summary>
    static string Driver(string name, string inf, string signed, string signer, string deviceClass) =>
        Machine.Wmi("Win32_PnPSignedDriver", "DeviceName=" + name, "Description=" + name, "InfName=" + inf, "DriverVersion=1.2.3.4",
            "DriverDate=20211125000000.******+***", "IsSigned=" + signed, "Signer=" + signer, "Manufacturer=Intel", "DeviceClass=" + deviceClass);
    /// <summary>
    /// Three entries use oem INF names and one uses machine.inf; only Firmware has class FIRMWARE,
    /// and Iris Xe and Firmware share the Hardware Compatibility Publisher signer.
    /// </summary>
    static readonly string Drivers =
        Driver("Iris Xe", "oem42.inf", "True", "Microsoft Windows Hardware Compatibility Publisher", "DISPLAY") +
        Driver("Audio", "oem7.inf", "True", "Realtek Semiconductor Corp.", "MEDIA") +
        Driver("Firmware", "oem3.inf", "True", "Microsoft Windows Hardware Compatibility Publisher", "FIRMWARE") +
        Driver("Inbox", "machine.inf", "True", "Microsoft Windows", "SYSTEM");

    [Fact]
    public void DriverInfo_lists_oem_drivers_with_signature_and_WHQL()
    {
        var drivers = Machine.Run(Drivers, "Query_SW_DriverInfo").product_software_subject.driver_info;
        // The machine.inf driver is absent from the result, while the three oem drivers keep their
        // input order.
        Assert.Equal(new[] { "Iris Xe", "Audio", "Firmware" }, drivers.Select(x => x.name));
        // Audio is signed but by Realtek, so whql is false for it while digital_signature stays
        // true.
        Assert.Equal(new[] { true, false, true }, drivers.Select(x => x.whql));
        Assert.All(drivers, x => Assert.True(x.digital_signature));
        // The WMI date 20211125000000 with its masked time and offset is read as midnight on 25
        // November 2021.
        Assert.Equal((new DateTime(2021, 11, 25), "1.2.3.4", "Intel"), (drivers[0].release_date, drivers[0].version, drivers[0].vendor));
    }

    [Fact]
    public void FWInfo_lists_firmware_drivers()
    {
        // Of the four drivers only one has class FIRMWARE, so Assert.Single also fails if any
        // other class is listed.
        var firmware = Assert.Single(Machine.Run(Drivers, "Query_SW_FWInfo").product_software_subject.fw_info);
        Assert.Equal(("Firmware", "1.2.3.4", "Intel"), (firmware.name, firmware.version, firmware.vendor));
    }

    [Fact]
    public void QFEInfo_lists_hotfixes()
    {
        var hotfix = Assert.Single(Machine.Run(Machine.Wmi("Win32_QuickFixEngineering", "HotFixID=KB5012170", "Description=Security Update"),
            "Query_SW_QFEInfo").product_software_subject.hotfix_info);
        // HotFixID maps to version and Description maps to name.
        Assert.Equal(("KB5012170", "Security Update"), (hotfix.version, hotfix.name));
    }

    [Fact]
    public void BIOSECInfo_reads_BIOS_and_EC_versions_and_dates()
    {
        var sw = Machine.Run(Machine.Wmi("Win32_BIOS", "SMBIOSBIOSVersion=N32ET76W (1.52 )", "Manufacturer=LENOVO",
            "ReleaseDate=20220301000000.000000+000", "EmbeddedControllerMajorVersion=1", "EmbeddedControllerMinorVersion=31"),
            "Query_SW_BIOSECInfo").product_software_subject;
        Assert.Equal(("N32ET76W (1.52 )", "LENOVO", new DateTime(2022, 3, 1)), (sw.bios_info.version, sw.bios_info.vendor, sw.bios_info.release_date));
        // The EC version joins major 1 and minor 31 as "1.31", and the EC takes the BIOS vendor
        // and release date.
        Assert.Equal(("1.31", "LENOVO", new DateTime(2022, 3, 1)), (sw.ec_info.version, sw.ec_info.vendor, sw.ec_info.release_date));
    }

    [Fact]
    public void OSInfo_reads_the_version_key_and_leaves_os_info_unset_without_it()
    {
        const string Key = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        // With the key gone, os_info must stay null rather than hold empty fields.
        Registry.LocalMachine.DeleteSubKeyTree(Key, false);
        Assert.Null(Machine.Run("", "Query_SW_OSInfo").product_software_subject.os_info);

        var version = Registry.LocalMachine.CreateSubKey(Key);
        version.SetValue("ProductName", "Windows 10 Pro");
        version.SetValue("EditionID", "Professional");
        version.SetValue("BuildBranch", "vb_release");
        version.SetValue("CurrentBuildNumber", "19045");
        // UBR is written as an integer, so it is stored as a DWORD rather than a string.
        version.SetValue("UBR", 3693);
        var sw = Machine.Run("", "Query_SW_OSInfo").product_software_subject;
        // "vb_release" yields code name "vb", and the build joins CurrentBuildNumber 19045 and UBR
        // 3693 with a dot.
        Assert.Equal(("Windows 10 Pro", "Professional", "vb", "19045.3693"),
            (sw.os_info.windows_series, sw.os_info.windows_version, sw.os_version_info.os_code_name, sw.os_version_info.os_build_version));
    }

    [Fact]
    public void AppInfo_lists_named_programs_of_both_views_once()
    {
        // Writes one uninstall entry under the native or WOW6432Node view; a null name or
        // publisher leaves that value unset.
        void Program(string view, string key, string name, string publisher)
        {
            var program = Registry.LocalMachine.CreateSubKey($"SOFTWARE\\{view}Microsoft\\Windows\\CurrentVersion\\Uninstall\\{key}");
            program.SetValue("DisplayVersion", "1.0");
            if (name != null)
                program.SetValue("DisplayName", name);
            if (publisher != null)
                program.SetValue("Publisher", publisher);
        }
        Program("", "7zip", "7-Zip", "Igor Pavlov");
        // This entry has no DisplayName, so it must not appear in app_info.
        Program("", "update", null, "Microsoft");
        Program("", "shared", "Shared Runtime", null);
        // This repeats the native entry's display name; the final assertion shows only the native
        // one is kept, with its missing Publisher read as an empty string.
        Program("WOW6432Node\\", "shared32", "Shared Runtime", "Vendor");
        Program("WOW6432Node\\", "npp", "Notepad++", "Notepad++ Team");
        var apps = Machine.Run("", "Query_SW_AppInfo").product_software_subject.app_info;
        // Names are sorted before comparing, so the order of app_info is not checked.
        Assert.Equal(new[] { "7-Zip", "Notepad++", "Shared Runtime" }, apps.Select(x => x.name).OrderBy(x => x));
        Assert.Equal(("1.0", ""), apps.Where(x => x.name == "Shared Runtime").Select(x => (x.version, x.vendor)).Single());
    }
}
