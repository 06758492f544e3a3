/*
 * Tests how GetInfo picks and runs collectors. The map ties names to flags, the second argument
 * limits runs to names mapped true, and the third turns a collector's exception into a log line.
 * Each call also starts from empty data.
 */
using System;
using System.Collections.Generic;
using GARVERA.UnitInfo;
using Xunit;

public class GetInfoTests
{
    /// <summary>
    /// A raw WMI section in the [scope:Class] form.
    /// </summary>
    const string Cpu = "[root\\cimv2:Win32_Processor]\nManufacturer=GenuineIntel\n";
    // A matched PNP device without PNPDeviceID makes Query_HW_EnumPNPDevice throw.
    const string BrokenPnp = "[root\\cimv2:Win32_PnPEntity]\nPNPClass=MEDIA\n";

    [Fact]
    public void Unmapped_collectors_run_unless_strict_and_TjMax_is_skipped_by_default()
    {
        Machine.Use(Cpu + "[root\\cimv2:Win32_PhysicalMemory]\nCapacity=8589934592\n");
        var log = new List<string>();
        // Not strict: RAMInfo is mapped to false and skipped, while the unmapped CPUInfo still
        // runs.
        var all = new UnitInfoHelper(log.Add).GetInfo(new Dictionary<string, bool> { ["Query_HW_RAMInfo"] = false }, false, true);
        Assert.Single(all.product_hardware_subject.cpu_info);
        Assert.Empty(all.product_hardware_subject.ram_info);
        Assert.Contains("Invoke InfoQuery Function: Query_Ext_TjMax - Skip", log);

        // Strict: only names mapped to true run, so RAM stays empty even though its section
        // exists.
        var strict = new UnitInfoHelper().GetInfo(new Dictionary<string, bool> { ["Query_HW_CPUInfo"] = true }, true, false);
        Assert.Single(strict.product_hardware_subject.cpu_info);
        Assert.Empty(strict.product_hardware_subject.ram_info);
    }

    [Fact]
    public void A_failing_collector_is_logged_and_skipped_only_when_suppressed()
    {
        Machine.Use(Cpu + BrokenPnp);
        var map = new Dictionary<string, bool> { ["Query_HW_EnumPNPDevice"] = true, ["Query_HW_CPUInfo"] = true };
        var log = new List<string>();
        // With suppression on, the PNP failure is logged and CPUInfo still fills.
        var info = new UnitInfoHelper(log.Add).GetInfo(map, true, true);
        Assert.Single(info.product_hardware_subject.cpu_info);
        Assert.Contains(log, x => x.Contains("NullReferenceException"));

        // With suppression off, the exception escapes, and its stack trace names the failing
        // collector.
        var thrown = Assert.Throws<NullReferenceException>(() => new UnitInfoHelper().GetInfo(map, true, false));
        Assert.Contains("Query_HW_EnumPNPDevice", thrown.StackTrace);
    }

    [Fact]
    public void A_second_call_on_one_helper_starts_from_an_empty_data_set()
    {
        Machine.Use(Machine.Wmi("Win32_PhysicalMemory", "Manufacturer=Samsung", "Description=Physical Memory", "Speed=3200", "Capacity=8589934592") +
            Machine.Wmi("Win32_QuickFixEngineering", "HotFixID=KB5012170", "Description=Security Update"));
        var map = new Dictionary<string, bool> { ["Query_HW_RAMInfo"] = true, ["Query_Ext_RAM"] = true, ["Query_SW_QFEInfo"] = true };
        var helper = new UnitInfoHelper();
        helper.GetInfo(map, true, false);
        var info = helper.GetInfo(map, true, false);
        // The total is 8, not 16: the first call's module and hotfix are not carried into the
        // second.
        Assert.Equal(8, info.test_machine_setting.ram_total_capacity);
        Assert.Single(info.product_hardware_subject.ram_info);
        Assert.Single(info.product_software_subject.hotfix_info);
    }
}
