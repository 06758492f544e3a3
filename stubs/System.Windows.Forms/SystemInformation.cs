// Stand-in for System.Windows.Forms where Windows is missing: only the power line status,
// read from LineStatus in the [Power] section of the machine file.
using System.Linq;

namespace System.Windows.Forms
{
    public enum PowerLineStatus
    {
        Offline = 0,
        Online = 1,
        Unknown = 255
    }
    public class PowerStatus
    {
        public PowerLineStatus PowerLineStatus
        {
            get
            {
                var power = MachineFile.Sections("Power").FirstOrDefault();
                return power != null && power.TryGetValue("LineStatus", out var status) && Enum.TryParse(status, true, out PowerLineStatus line) ? line : PowerLineStatus.Unknown;
            }
        }
    }
    public static class SystemInformation
    {
        public static PowerStatus PowerStatus => new PowerStatus();
    }
}
