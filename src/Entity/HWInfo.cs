/*
 * Defines the hardware half of the data set. HWInfo holds one list per device kind, and every
 * entry type derives from HWBase, so each device carries a vendor, a description and its instance
 * path, and the subclasses add the measured fields. Collectors append to the lists, and
 * XmlSerializer writes each list as a sequence of elements.
 */
using System.Collections.Generic;

namespace GARVERA.UnitInfo.Entity
{
    public class HWBase
    {
        public string vendor { get; set; }
        public string device_description { get; set; }
        /// <summary>
        /// Instance path such as HDAUDIO\FUNC_01. It stays null when no matching source row is
        /// found, as for a virtual disk with no MSFT_Disk.
        /// </summary>
        public string device_instanced_path { get; set; }
    }
    public class HWInfo
    {
        /// <summary>
        /// Every list starts empty, so a collector can add without a null check, and a skipped
        /// collector leaves its list empty.
        /// </summary>
        public List<CPUInfo> cpu_info { get; set; } = new List<CPUInfo>();
        public List<HWBase> lan_info { get; set; } = new List<HWBase>();
        public List<HWBase> wlan_info { get; set; } = new List<HWBase>();
        public List<HWBase> wwan_info { get; set; } = new List<HWBase>();
        public List<HWBase> touchpad_info { get; set; } = new List<HWBase>();
        public List<HWBase> fingerprint_info { get; set; } = new List<HWBase>();
        public List<HWBase> cardreader_info { get; set; } = new List<HWBase>();
        public List<HWBase> camera_info { get; set; } = new List<HWBase>();
        public List<HWBase> bluetooth_info { get; set; } = new List<HWBase>();
        public List<HWBase> audio_info { get; set; } = new List<HWBase>();
        public List<GPUInfo> gpu_info { get; set; } = new List<GPUInfo>();
        public List<RamInfo> ram_info { get; set; } = new List<RamInfo>();
        public List<DiskInfo> disk_info { get; set; } = new List<DiskInfo>();
        public List<LCDInfo> lcd_info { get; set; } = new List<LCDInfo>();
        public List<BatteryInfo> battery_info { get; set; } = new List<BatteryInfo>();
    }
    public class CPUInfo : HWBase
    {
        public string cpu_name { get; set; }
        public string cpu_specification { get; set; }
        public string cpu_revision { get; set; }
        public string cpu_model_ext { get; set; }
        /// <summary>
        /// Clock comes from CurrentClockSpeed in MHz; the cache sizes are Win32_Processor's KB
        /// figures, kept as read.
        /// </summary>
        public int cpu_frequency { get; set; }
        public int cpu_logical_processors { get; set; }
        public int cpu_core { get; set; }
        public int cpu_l3_cache { get; set; }
        public int cpu_l2_cache { get; set; }
        public int cpu_family { get; set; }
        public int cpu_stepping { get; set; }
    }
    /// <summary>
    /// A card whose vendor and device IDs match the native UMA hardware ID is UMA; the GPU test's
    /// other card gets NVIDIA.
    /// </summary>
    public enum GPUType { UMA, NVIDIA }
    public class GPUInfo : HWBase
    {
        public int vram_size { get; set; }
        public string vram { get; set; }
        public GPUType gpu_location_key { get; set; }
        public int gpu_boost_frequence { get; set; }
        public int gpu_frequence { get; set; }
        public int gpu_bus_width { get; set; }
        public double gpu_band_width { get; set; }
    }
    public class RamInfo : HWBase
    {
        /// <summary>
        /// Speed is taken as WMI reports it. Capacity is in GiB, so 8589934592 bytes becomes 8.
        /// </summary>
        public int ram_frequency { get; set; }
        public int ram_capacity { get; set; }
    }
    /// <summary>Values are MSFT_PhysicalDisk.MediaType numbers.</summary>
    public enum StorageType { Unknown = 0, HDD = 3, SSD = 4, SCM = 5 }
    /// <summary>Values are MSFT_PhysicalDisk.BusType numbers.</summary>
    public enum StorageInterface
    {
        Unknown = 0, SCSI = 1, ATAPI = 2, ATA = 3, IEEE1394 = 4, SSA = 5, FibreChannel = 6, USB = 7, RAID = 8,
        iSCSI = 9, SAS = 10, SATA = 11, SD = 12, MMC = 13, FileBackedVirtual = 15, StorageSpaces = 16, NVMe = 17
    }
    public enum IsPrimeStorage { No, Yes }
    public class DiskInfo : HWBase
    {
        /// <summary>
        /// MediaType and BusType are mapped by number, so 4 and 17 read as SSD and NVMe.
        /// </summary>
        public StorageType disk_type_key { get; set; }
        public StorageInterface device_interface_key { get; set; }
        /// <summary>
        /// Size in bytes, hence long: 512110190592 exceeds int.
        /// </summary>
        public long raw_device_capacity { get; set; }
        /// <summary>
        /// Join key to MSFT_Disk.Location; empty when the physical disk reports none.
        /// </summary>
        public string PhysicalLocation { get; set; }
        /// <summary>
        /// Yes for the disk whose MSFT_Disk has IsSystem=True.
        /// </summary>
        public IsPrimeStorage location { get; set; }
        /// <summary>
        /// Spindle speed in RPM; 0 for a solid-state disk.
        /// </summary>
        public int disk_prm { get; set; }
    }
    public enum LCDLocation { BUILTIN, EXTERNAL }
    public class LCDInfo : HWBase
    {
        public int lcd_frequency { get; set; }
        /// <summary>
        /// Diagonal in inches, rounded to one decimal, from the EDID size in cm. Width and height
        /// stay in cm.
        /// </summary>
        public double lcd_size { get; set; }
        public int lcd_physical_width { get; set; }
        public int lcd_physical_height { get; set; }
        /// <summary>
        /// Written as width*height, for example 1920*1080.
        /// </summary>
        public string lcd_resolution { get; set; }
        /// <summary>
        /// BUILTIN for a monitor not flagged removable, EXTERNAL for a removable one.
        /// </summary>
        public LCDLocation location { get; set; }
    }
    public class BatteryInfo : HWBase
    {
        public string name { get; set; }
        public string chemistry { get; set; }
        public int design_capacity { get; set; }
        public int full_charged_capacity { get; set; }
    }
}
