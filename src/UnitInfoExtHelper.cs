/*
 * Gives collectors two ways in. Subclasses get protected P/Invoke declarations into the native
 * library, with ANSI structs laid out to match its C layout. Everyone gets internal QueryInfo,
 * which selects every instance of one WMI class and passes each instance to a callback.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace GARVERA.UnitInfo
{
    /// <summary>
    /// Wraps the native UnitInfoExt.dll and WMI queries for the collectors.
    /// </summary>
    public class UnitInfoExtHelper
    {
        /// <summary>
        /// Fixed-length strings are marshaled as inline char arrays, so field sizes and order must
        /// match the native struct exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        protected struct BatInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Manufacture;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string Chemistry;
            public uint DesignedCapacity;
            public uint FullChargedCapacity;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        protected struct PowerOpt
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string PowerPlan;
            [MarshalAs(UnmanagedType.Bool)]
            public bool PowerSliderStatus;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string PowerSlider;
        }

        [DllImport("UnitInfoExt.dll", CharSet = CharSet.Ansi)]
        protected static extern bool GetUMA_HWID(StringBuilder HWID);
        /// <summary>
        /// Takes a raw pointer, so the caller allocates and reads back the buffer itself.
        /// </summary>
        [DllImport("UnitInfoExt.dll")]
        protected static extern int GetBatteryInfoEx(IntPtr pBatInfo, int Count);
        [DllImport("UnitInfoExt.dll")]
        protected static extern bool GetPowerOptionSetting(ref PowerOpt Option);

        internal static void QueryInfo(string WmiClass, Action<ManagementBaseObject> Callback) =>
            QueryInfo("root\\cimv2", WmiClass, Callback);
        /// <summary>
        /// The searcher is disposed after the loop, so callers do their work inside the callback. A
        /// null callback only enumerates.
        /// </summary>
        internal static void QueryInfo(string Scope, string WmiClass, Action<ManagementBaseObject> Callback)
        {
            using (var searcher = new ManagementObjectSearcher(Scope, "SELECT * FROM " + WmiClass))
            {
                foreach (ManagementBaseObject mo in searcher.Get())
                    Callback?.Invoke(mo);
            }
        }
    }
}
