/*
 * Defines the software half of the data set. The driver, application, hotfix and firmware lists
 * share name, version and vendor through SWInfoBase, while the OS, BIOS and EC data are single
 * records.
 */
using System;
using System.Collections.Generic;

namespace GARVERA.UnitInfo.Entity
{
    public class SWInfoBase
    {
        public string name { get; set; }
        public string version { get; set; }
        public string vendor { get; set; }
    }
    public class SWInfo
    {
        /// <summary>
        /// Unlike the lists, these single records stay null until a collector sets them, and
        /// XmlSerializer then leaves them out.
        /// </summary>
        public OSInfo os_info { get; set; }
        public OSVersionInfo os_version_info { get; set; }
        public List<DriverInfo> driver_info { get; set; } = new List<DriverInfo>();
        public List<SWInfoBase> app_info { get; set; } = new List<SWInfoBase>();
        public List<SWInfoBase> hotfix_info { get; set; } = new List<SWInfoBase>();
        public List<SWInfoBase> fw_info { get; set; } = new List<SWInfoBase>();
        public BIOSInfo bios_info { get; set; }
        public ECInfo ec_info { get; set; }
    }
    public enum OS { Windows }
    public enum OSArchitecture { x86, x64 }
    public class OSInfo
    {
        public OS os_key { get; set; }
        public string windows_series { get; set; }
        public string windows_version { get; set; }
        public OSArchitecture os_architecture_key { get; set; }
    }
    public class OSVersionInfo
    {
        public string os_code_name { get; set; }
        public string os_build_version { get; set; }
    }
    public class DriverInfo : SWInfoBase
    {
        public bool digital_signature { get; set; }
        public bool whql { get; set; }
        /// <summary>
        /// DateTimeHelper yields null for text that does not parse, so a bad date is written as nil
        /// instead of failing the run.
        /// </summary>
        public DateTime? release_date { get; set; }
    }
    public class BIOSInfo : SWInfoBase
    {
        public DateTime? release_date { get; set; }
    }
    public class ECInfo : SWInfoBase
    {
        public DateTime? release_date { get; set; }
    }
}
