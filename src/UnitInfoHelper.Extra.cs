/*
 * Fills the machine-setting part of the data set: a CPU platform name and a RAM channel summary
 * derived from the hardware lists, TjMax from a native export, DPI, power source and slider state,
 * preload fields from a text file, and model, SKU, serial and name from WMI. The constructor calls
 * InitExtraInfo after the hardware registration, so GetInfo runs these collectors after the
 * hardware ones. That is why Query_Ext_ExtraCPU and Query_Ext_RAM can read CPU and RAM lists
 * filled in the same run. The TjMax collector runs only when the caller's feature map sets its
 * name to true.
 */
using GARVERA.UnitInfo.Entity;
using GARVERA.UnitInfo.Helper;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GARVERA.UnitInfo
{
    public partial class UnitInfoHelper
    {
        /// <summary>
        /// Native export; its integer result is stored unchanged as cpu_tjmax.
        /// </summary>
        [DllImport("UnitInfoExt.dll", EntryPoint = "ReadTjMax")]
        private static extern int ReadTjMax();

        void InitExtraInfo()
        {
            this.UnitInfo.test_machine_setting = new ExtraInfo();
            RegCollectorHandlerDelegate(Query_Ext_ExtraCPU);
            // Putting the name on the exclude list makes GetInfo skip this collector unless the
            // caller maps "Query_Ext_TjMax" to true; it is still registered so it can be enabled
            // that way.
            AppendToDefaultExcludeList(nameof(Query_Ext_TjMax));
            RegCollectorHandlerDelegate(Query_Ext_TjMax);
            RegCollectorHandlerDelegate(Query_Ext_DPI);
            RegCollectorHandlerDelegate(Query_Ext_PowerPlan);
            RegCollectorHandlerDelegate(Query_Ext_RAM);
            RegCollectorHandlerDelegate(Query_Ext_PreloadInfo);
            RegCollectorHandlerDelegate(Query_Ext_ProductInfo);
        }

        private void Query_Ext_ExtraCPU()
        {
            // Each CPU entry is checked in turn and a later match overwrites an earlier one; a
            // vendor containing neither "intel" nor "amd" (case-insensitive) leaves platform as it
            // was, while "GenuineIntel", for example, gives "Intel".
            this.UnitInfo.product_hardware_subject?.cpu_info?.ForEach(x => 
            {
                if (x.vendor.ToLower().Contains("intel"))
                    this.UnitInfo.test_machine_setting.platform = "Intel";
                else if (x.vendor.ToLower().Contains("amd"))
                    this.UnitInfo.test_machine_setting.platform = "Amd";
            });
        }
        void Query_Ext_TjMax()
        {
            this.UnitInfo.test_machine_setting.cpu_tjmax = ReadTjMax();
        }
        void Query_Ext_DPI()
        {
            this.UnitInfo.test_machine_setting.DPI = DPIHelper.GetDPI();
        }
        void Query_Ext_RAM()
        {
            // Channel mode comes only from the module count: 0 modules gives Unknown, 1 gives
            // Single, and 2 or more gives Dual, so 4 modules also report "Dual".
            if(this.UnitInfo.product_hardware_subject.ram_info.Count <=0)
            {
                this.UnitInfo.test_machine_setting.memory_channel_mode_key = MemoryDualChannel.Unknown;
                this.UnitInfo.test_machine_setting.ram_channel = "Unknown";
            }
            else if (this.UnitInfo.product_hardware_subject.ram_info.Count == 1)
            {
                this.UnitInfo.test_machine_setting.memory_channel_mode_key = MemoryDualChannel.No;
                this.UnitInfo.test_machine_setting.ram_channel = "Single";
            }
            else
            {
                this.UnitInfo.test_machine_setting.memory_channel_mode_key = MemoryDualChannel.Yes;
                this.UnitInfo.test_machine_setting.ram_channel = "Dual";
            }
            this.UnitInfo.product_hardware_subject.ram_info?.ForEach(x => 
            {
                // Total is a sum of whole GiB values.
                this.UnitInfo.test_machine_setting.ram_total_capacity += x.ram_capacity;
                // A minimum of zero or less counts as not yet set, so the next module's speed
                // replaces it; speeds 3200 then 2666 leave 2666.
                if (this.UnitInfo.test_machine_setting.ram_min_frequency <= 0)
                {
                    this.UnitInfo.test_machine_setting.ram_min_frequency = x.ram_frequency;
                }
                else if (this.UnitInfo.test_machine_setting.ram_min_frequency > x.ram_frequency)
                {
                    this.UnitInfo.test_machine_setting.ram_min_frequency = x.ram_frequency;
                }
            });
        }
        void Query_Ext_PowerPlan()
        {
            this.UnitInfo.test_machine_setting.is_ac_mode = SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online;
            PowerOpt pwOpt = new PowerOpt();
            GetPowerOptionSetting(ref pwOpt);
            this.UnitInfo.test_machine_setting.power_plan = pwOpt.PowerPlan;
            // Slider fields are written only when the power option reports a slider; otherwise
            // they keep their defaults.
            if (pwOpt.PowerSliderStatus)
            {
                this.UnitInfo.test_machine_setting.power_slider = pwOpt.PowerSlider;
                var OverlayPw = PowerSliderHelper.GetCurrentActiveOverlay();
                // The overlay list is read as [AC, DC]: the side matching the current power source
                // takes the live slider value and the other side takes the overlay name, or
                // "Unknown" for a null entry; a list of any other length leaves power_slider_ac
                // and power_slider_dc unchanged.
                if (OverlayPw != null && OverlayPw.Count == 2)
                {
                    if(this.UnitInfo.test_machine_setting.is_ac_mode)
                    {
                        this.UnitInfo.test_machine_setting.power_slider_ac = pwOpt.PowerSlider;
                        this.UnitInfo.test_machine_setting.power_slider_dc = OverlayPw[1] == null ? "Unknown" : OverlayPw[1].Name;
                    }
                    else
                    {
                        this.UnitInfo.test_machine_setting.power_slider_ac = OverlayPw[0] == null ? "Unknown" : OverlayPw[0].Name;
                        this.UnitInfo.test_machine_setting.power_slider_dc = pwOpt.PowerSlider;
                    }
                }
            }
        }
        void Query_Ext_PreloadInfo()
        {
            string Aodstat_path = @"C:\Windows\AODSTAT.DAT";
            if (!File.Exists(Aodstat_path))
                return;
            using (StreamReader sr = new StreamReader(Aodstat_path))
            {
                // Counts the two fields still wanted, so reading stops as soon as both are found.
                int fieldsLeft = 2;
                while (!sr.EndOfStream && fieldsLeft > 0)
                {
                    string line = sr.ReadLine();
                    // Each field is taken only from its first matching line, and the value kept is
                    // the text between the first and second '='.
                    if ((line.Contains("* Report =") || line.Contains("* Preload =")) && string.IsNullOrWhiteSpace(this.UnitInfo.test_machine_setting.preload_version))
                    {
                        fieldsLeft--;
                        this.UnitInfo.test_machine_setting.preload_version = line.Split('=')[1].Trim();
                    }
                    else if (line.Contains("* Language =") && string.IsNullOrWhiteSpace(this.UnitInfo.test_machine_setting.preload_language))
                    {
                        fieldsLeft--;
                        // Every "1." in the language value is removed, so " 1.EN" becomes "EN".
                        this.UnitInfo.test_machine_setting.preload_language = line.Split('=')[1].Replace("1.", "").Trim();
                    }
                }
            }
        }
        void Query_Ext_ProductInfo()
        {
            QueryInfo("Win32_ComputerSystem", Mo =>
            {
                // Missing WMI properties are stored as empty strings rather than null.
                this.UnitInfo.test_machine_setting.product_model = Mo?["Model"]?.ToString() ?? "";
                this.UnitInfo.test_machine_setting.product_sku = Mo?["SystemSKUNumber"]?.ToString() ?? "";
            });
            QueryInfo("Win32_ComputerSystemProduct", Mo =>
            {
                this.UnitInfo.test_machine_setting.product_sn = Mo?["IdentifyingNumber"]?.ToString() ?? "";
                this.UnitInfo.test_machine_setting.product_name = Mo?["Version"]?.ToString() ?? "";
            });
        }
    }
}
