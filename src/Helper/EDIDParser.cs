/*
 * Finds a monitor's instance under the DISPLAY enum key by matching each instance's Driver value
 * to the tail of the monitor DeviceID, then reads the EDID bytes for the physical size. All the
 * work happens in the constructor. The properties keep their defaults when no key or instance
 * matches, and the model key stays open until Dispose.
 */
using System;
using Microsoft.Win32;

namespace GARVERA.UnitInfo.Helper
{
    /// <summary>
    /// Reads a monitor's EDID from HKLM\SYSTEM\CurrentControlSet\Enum\DISPLAY, found by the
    /// monitor's DeviceID, such as MONITOR\LEN40A0\{4d36e96e-e325-11ce-bfc1-08002be10318}\0001.
    /// </summary>
    public class EDIDParser : IDisposable
    {
        public string EDID_Model { get; }
        public string EDID_InstanceID { get; } = "";
        public int EDID_PhysicalSizeWidth { get; }
        public int EDID_PhysicalSizeHeight { get; }
        public double EDID_PhysicalSize { get; }
        private readonly RegistryKey ModelKey;

        public EDIDParser(string monitorDeviceId)
        {
            // A limit of 3 keeps the class GUID and index together:
            // MONITOR\LEN40A0\{4d36e96e-...}\0001 splits into MONITOR, LEN40A0 and
            // {4d36e96e-...}\0001.
            var parts = monitorDeviceId.Split(new[] { '\\' }, 3);
            EDID_Model = parts.Length > 1 ? parts[1] : "";
            var driver = parts.Length > 2 ? parts[2] : "";
            ModelKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\DISPLAY\\" + EDID_Model);
            if (ModelKey == null)
                return;
            foreach (string instance in ModelKey.GetSubKeyNames())
            {
                using (RegistryKey instanceKey = ModelKey.OpenSubKey(instance))
                {
                    // The instance whose Driver equals that tail, ignoring case, is the monitor's
                    // instance; every other instance is skipped.
                    if (!driver.Equals(instanceKey.GetValue("Driver")?.ToString(), StringComparison.OrdinalIgnoreCase))
                        continue;
                    EDID_InstanceID = "DISPLAY\\" + EDID_Model + "\\" + instance;
                    using (RegistryKey parameters = instanceKey.OpenSubKey("Device Parameters"))
                    {
                        if (parameters?.GetValue("EDID") is byte[] edid && edid.Length > 22)
                        {
                            // Bytes 21 and 22 hold the maximum image size in cm.
                            EDID_PhysicalSizeWidth = edid[21];
                            EDID_PhysicalSizeHeight = edid[22];
                            // Converts the diagonal from cm to inches: 31 and 17 give sqrt(1250) =
                            // 35.36 cm, which rounds to 13.9 in.
                            EDID_PhysicalSize = Math.Round(Math.Sqrt(edid[21] * edid[21] + edid[22] * edid[22]) / 2.54, 1);
                        }
                    }
                    return;
                }
            }
        }
        public void Dispose()
        {
            ModelKey?.Dispose();
        }
    }
}
