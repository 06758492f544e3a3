/*
 * Flat record of machine-wide settings that the extension collectors fill. XmlSerializer writes it
 * as one element per property, so unset numbers appear as 0 and null strings are left out.
 */
namespace GARVERA.UnitInfo.Entity
{
    public enum MemoryDualChannel { Unknown, No, Yes }
    public class ExtraInfo
    {
        public string platform { get; set; }
        public string ram_channel { get; set; }
        public string power_plan { get; set; }
        public string power_slider { get; set; }
        public string power_slider_ac { get; set; }
        public string power_slider_dc { get; set; }
        public string preload_version { get; set; }
        public string preload_language { get; set; }
        public string product_model { get; set; }
        public string product_sku { get; set; }
        public string product_sn { get; set; }
        public string product_name { get; set; }
        public int cpu_tjmax { get; set; }
        public int DPI { get; set; }
        /// <summary>
        /// Sum of the module capacities in GiB, so 8 + 16 gives 24. ram_min_frequency is the
        /// slowest module's speed.
        /// </summary>
        public int ram_total_capacity { get; set; }
        public int ram_min_frequency { get; set; }
        public bool is_ac_mode { get; set; }
        public MemoryDualChannel memory_channel_mode_key { get; set; }
    }
}
