/*
 * Tests the machine-setting collectors one at a time. Each test sets up WMI sections, native
 * values, registry keys or a file, runs Machine.Run with a single collector name, and checks the
 * matching ExtraInfo fields.
 */
using System;
using System.IO;
using System.Linq;
using GARVERA.UnitInfo.Helper;
using Microsoft.Win32;
using Xunit;

public class ExtraTests
{
    [Fact]
    public void ProductInfo_reads_model_SKU_serial_and_name()
    {
        // Model and SKU come from Win32_ComputerSystem; the serial comes from IdentifyingNumber
        // and the product name from Version of Win32_ComputerSystemProduct.
        var extra = Machine.Run(Machine.Wmi("Win32_ComputerSystem", "Model=20W0003QUS", "SystemSKUNumber=LENOVO_MT_20W0") +
            Machine.Wmi("Win32_ComputerSystemProduct", "IdentifyingNumber=PF2ABCDE", "Version=ThinkPad T14"),
            "Query_Ext_ProductInfo").test_machine_setting;
        Assert.Equal(("20W0003QUS", "LENOVO_MT_20W0", "PF2ABCDE", "ThinkPad T14"),
            (extra.product_model, extra.product_sku, extra.product_sn, extra.product_name));
    }

    [Fact]
    public void TjMax_reads_the_native_value_when_mapped()
    {
        // Named explicitly because TjMax is skipped by default, as GetInfoTests shows.
        Assert.Equal(100, Machine.Run("[UnitInfoExt]\nTjMax=100\n", "Query_Ext_TjMax").test_machine_setting.cpu_tjmax);
    }

    [Fact]
    public void DPI_reads_AppliedDPI_or_96()
    {
        var metrics = Registry.CurrentUser.CreateSubKey("Control Panel\\Desktop\\WindowMetrics");
        // Passing false lets the delete succeed when the value is absent, so the first run sees no
        // AppliedDPI and gets 96.
        metrics.DeleteValue("AppliedDPI", false);
        Assert.Equal(96, Machine.Run("", "Query_Ext_DPI").test_machine_setting.DPI);
        metrics.SetValue("AppliedDPI", 120);
        Assert.Equal(120, Machine.Run("", "Query_Ext_DPI").test_machine_setting.DPI);
    }

    [Fact]
    public void PowerSliderList_keeps_its_positions_when_an_entry_is_set()
    {
        // Repeats the two assignments PowerSliderHelper makes before matching GUIDs; they must
        // leave the order unchanged.
        var sliders = PowerSliderList.Default;
        sliders[0] = sliders.BetterSaver;
        sliders[1] = sliders.BetterBattery;
        Assert.Equal(new[] { "Better Saver", "Better Battery", "Better Performance", "Best Performance" }, sliders.Select(x => x.Name));
    }

    [Theory]
    [InlineData("Online", true, "Better Performance", "Better Battery")]
    [InlineData("Offline", false, "Unknown", "Better Performance")]
    public void PowerPlan_takes_the_other_side_from_the_overlay(string line, bool ac, string sliderAc, string sliderDc)
    {
        var schemes = Registry.LocalMachine.CreateSubKey("SYSTEM\\CurrentControlSet\\Control\\Power\\User\\PowerSchemes");
        // A fresh GUID matches no slider, so the AC side reads Unknown whenever it has to come
        // from the overlay.
        schemes.SetValue("ActiveOverlayAcPowerScheme", Guid.NewGuid().ToString());
        schemes.SetValue("ActiveOverlayDcPowerScheme", "961cc777-2547-4f9d-8174-7d86181b8a7a");
        var extra = Machine.Run($"[Power]\nLineStatus={line}\n[UnitInfoExt]\nPowerPlan=Balanced\nPowerSliderStatus=True\nPowerSlider=Better Performance\n",
            "Query_Ext_PowerPlan").test_machine_setting;
        // The side the power line is on takes the native slider, and the other side comes from the
        // overlay GUID. On AC, the DC GUID gives Better Battery; on battery, the AC GUID gives
        // Unknown.
        Assert.Equal((ac, "Balanced", "Better Performance", sliderAc, sliderDc),
            (extra.is_ac_mode, extra.power_plan, extra.power_slider, extra.power_slider_ac, extra.power_slider_dc));
    }

    [Fact]
    public void PreloadInfo_reads_version_and_language_from_AODSTAT()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        string previous = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(folder);
        try
        {
            // Under mono, C:\Windows\AODSTAT.DAT is a file of that literal name in the working folder.
            File.WriteAllText(@"C:\Windows\AODSTAT.DAT", "AOD status\n* Report = R1.23\n* Preload = P9\n* Language = 1.EN-US\n");
            var extra = Machine.Run("", "Query_Ext_PreloadInfo").test_machine_setting;
            // The version is the Report value, and the language drops its "1." prefix.
            Assert.Equal(("R1.23", "EN-US"), (extra.preload_version, extra.preload_language));
        }
        finally
        {
            Directory.SetCurrentDirectory(previous);
        }
    }
}
