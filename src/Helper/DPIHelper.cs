using Microsoft.Win32;

namespace GARVERA.UnitInfo.Helper
{
    public static class DPIHelper
    {
        /// <summary>AppliedDPI of the current user; 96 when it is absent.</summary>
        public static int GetDPI()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Control Panel\\Desktop\\WindowMetrics"))
            {
                return key?.GetValue("AppliedDPI") is int dpi ? dpi : 96;
            }
        }
    }
}
