/*
 * Collects software inventory into product_software_subject. OS details come from the
 * CurrentVersion registry key, oem driver packages and firmware entries from the signed-driver WMI
 * class, installed applications from both Uninstall keys, and hotfixes, BIOS and EC versions from
 * WMI. Registry reads go through RegQuery, which opens the hive in the view matching the OS
 * bitness. It hands the subkey, or null when the subkey is absent, to a callback and then disposes
 * both keys.
 */
using Microsoft.Win32;
using System;
using GARVERA.UnitInfo.Entity;
using GARVERA.UnitInfo.Helper;

namespace GARVERA.UnitInfo
{
    public partial class UnitInfoHelper
    {
        void InitSWInfoSet()
        {
            this.UnitInfo.product_software_subject = new SWInfo();
            RegCollectorHandlerDelegate(Query_SW_OSInfo);
            RegCollectorHandlerDelegate(Query_SW_DriverInfo);
            RegCollectorHandlerDelegate(Query_SW_AppInfo);
            RegCollectorHandlerDelegate(Query_SW_QFEInfo);
            RegCollectorHandlerDelegate(Query_SW_FWInfo);
            RegCollectorHandlerDelegate(Query_SW_BIOSECInfo);
        }
        void Query_SW_OSInfo()
        {
            // Missing values fall back to "Unknown", or "0" for UBR; any exception, including the
            // one a null key causes, is swallowed and leaves os_info and os_version_info as they
            // were.
            RegQuery(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", rk =>
            {
                try
                {
                    this.UnitInfo.product_software_subject.os_info = new OSInfo()
                    {
                        os_key = OS.Windows,
                        windows_series = rk.GetValue("ProductName", "Unknown").ToString(),
                        os_architecture_key = Environment.Is64BitOperatingSystem ? OSArchitecture.x64 : OSArchitecture.x86,
                        windows_version = rk.GetValue("EditionID", "Unknown").ToString()
                    };
                    // The build string is CurrentBuildNumber.UBR, so 19045 and 3803 give
                    // "19045.3803"; a "_release" suffix is dropped from the branch name.
                    this.UnitInfo.product_software_subject.os_version_info = new OSVersionInfo()
                    {
                        os_code_name = rk.GetValue("BuildBranch", "Unknown").ToString().Replace("_release",""),
                        os_build_version = $"{rk.GetValue("CurrentBuildNumber", "Unknown")}.{rk.GetValue("UBR", "0")}"
                    };
                }
                catch
                {
                }
            });
        }
        void Query_SW_DriverInfo()
        {
            QueryInfo("Win32_PnPSignedDriver", Mo =>
            {
                // Only drivers from an INF whose name starts with "oem" are listed, and only when
                // they carry a name, version, signing flag and manufacturer.
                if (Mo != null && (Mo["Description"] != null || Mo["FriendlyName"]!=null) &&
                Mo["InfName"] != null && Mo["InfName"].ToString().StartsWith("oem", StringComparison.OrdinalIgnoreCase) &&
                Mo["DriverVersion"] != null && Mo["IsSigned"] != null && Mo["Manufacturer"] != null)
                {
                    // FriendlyName is preferred over Description.
                    string devName = (Mo["FriendlyName"] ?? Mo["Description"]).ToString();
                    // IsSigned is unboxed directly, so its value must be a boolean; the check
                    // above only guards against it being absent.
                    bool isSigned = (bool)Mo["IsSigned"];
                    // The date is parsed from the part of DriverDate before the first '.', and
                    // whql is true only for a signed driver whose Signer begins with "Microsoft
                    // Windows".
                    this.UnitInfo.product_software_subject.driver_info.Add(new DriverInfo()
                    {
                        name = devName,
                        vendor = Mo["Manufacturer"].ToString(),
                        digital_signature = isSigned,
                        release_date = DateTimeHelper.ConvertToDateTime((Mo["DriverDate"]?.ToString() ?? "").Split('.')[0], "yyyyMMddhhmmss"),
                        version = Mo["DriverVersion"].ToString(),
                        whql = isSigned && (Mo["Signer"]?.ToString() ?? "").StartsWith("Microsoft Windows", StringComparison.OrdinalIgnoreCase)
                    });
                }
            });
        }
        void Query_SW_AppInfo()
        {
            // Both the native and the WOW6432Node Uninstall keys are read; an app already listed
            // by exact name from the first key is not added again.
            RegQuery(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall", ParseUninstallKey);
            RegQuery(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall", ParseUninstallKey);
        }
        void Query_SW_QFEInfo()
        {
            QueryInfo("Win32_QuickFixEngineering", Mo =>
            {
                // The hotfix ID is stored as version and its description as name.
                this.UnitInfo.product_software_subject.hotfix_info.Add(new SWInfoBase()
                {
                    version = Mo?["HotFixID"]?.ToString() ?? "",
                    name = Mo?["Description"]?.ToString() ?? ""
                });
            });
        }
        void Query_SW_FWInfo()
        {
            QueryInfo("Win32_PnPSignedDriver", Mo =>
            {
                // Only entries whose DeviceClass is exactly "FIRMWARE" are kept.
                if (Mo?["DeviceClass"]?.ToString() != "FIRMWARE")
                    return;
                this.UnitInfo.product_software_subject.fw_info.Add(new SWInfoBase()
                {
                    name = Mo["DeviceName"]?.ToString() ?? "",
                    version = Mo["DriverVersion"]?.ToString() ?? "",
                    vendor = Mo["Manufacturer"]?.ToString() ?? ""
                });
            });
        }
        void Query_SW_BIOSECInfo()
        {
            QueryInfo("Win32_BIOS", Mo =>
            {
                this.UnitInfo.product_software_subject.bios_info = new BIOSInfo()
                {
                    version = Mo?["SMBIOSBIOSVersion"]?.ToString() ?? "",
                    vendor = Mo?["Manufacturer"]?.ToString() ?? "",
                    release_date = DateTimeHelper.ConvertToDateTime(Mo?["ReleaseDate"]?.ToString() ?? "")
                };
                // The EC version is major.minor, with an empty part for a missing value, and its
                // release date is copied from the BIOS entry set just above, so that assignment
                // must come first.
                this.UnitInfo.product_software_subject.ec_info = new ECInfo()
                {
                    version = $"{Mo?["EmbeddedControllerMajorVersion"] ?? ""}.{Mo?["EmbeddedControllerMinorVersion"] ?? ""}",
                    vendor = Mo?["Manufacturer"]?.ToString() ?? "",
                    release_date = this.UnitInfo.product_software_subject.bios_info.release_date
                };
            });
        }
        void RegQuery(RegistryHive HKey, string SubKey, Action<RegistryKey> Callback)
        {
            // On 64-bit Windows the 64-bit view is used, even from a 32-bit process.
            if (Environment.Is64BitOperatingSystem)
            {
                RegQuery(HKey, RegistryView.Registry64, SubKey, Callback);
            }
            else
            {
                RegQuery(HKey, RegistryView.Registry32, SubKey, Callback);
            }
        }
        void RegQuery(RegistryHive HKey, RegistryView RegView, string SubKey, Action<RegistryKey> Callback)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(HKey, RegView))
            {
                // OpenSubKey returns null for a missing key, and the callback receives that null
                // as is.
                using (RegistryKey key = baseKey.OpenSubKey(SubKey))
                {
                    Callback?.Invoke(key);
                }
            }
        }
        void ParseUninstallKey(RegistryKey RegKey)
        {
            if (RegKey == null)
                return;
            foreach (string subKeyName in RegKey.GetSubKeyNames())
            {
                using (RegistryKey appKey = RegKey.OpenSubKey(subKeyName))
                {
                    // Errors for one subkey, including one that cannot be opened, are swallowed
                    // and the loop moves on to the next.
                    try
                    {
                        string name = appKey.GetValue("DisplayName", "").ToString().Trim();
                        string versionvalue = appKey.GetValue("DisplayVersion", "").ToString().Trim();
                        string vendorvalue = appKey.GetValue("Publisher")?.ToString().Trim() ?? "";
                        // Blank names are skipped and duplicates are found with case-sensitive
                        // Equals, so the first entry seen for a name is the one kept.
                        if (string.IsNullOrWhiteSpace(name) ||  this.UnitInfo.product_software_subject.app_info.Exists(x=>x.name.Equals(name)))
                            continue;
                        this.UnitInfo.product_software_subject.app_info.Add(new SWInfoBase() { name = name, version = versionvalue,vendor = vendorvalue});
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
