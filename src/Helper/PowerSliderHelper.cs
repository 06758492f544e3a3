using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace GARVERA.UnitInfo.Helper
{
    public static class PowerSliderHelper
    {
        /// <summary>
        /// The sliders of the active AC and DC overlay schemes, in that order; null for a side
        /// whose GUID no slider has.
        /// </summary>
        public static List<PowerSlider> GetCurrentActiveOverlay()
        {
            var sliders = PowerSliderList.Default;
            sliders[0] = sliders.BetterSaver;
            sliders[1] = sliders.BetterBattery;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Power\\User\\PowerSchemes"))
            {
                return new[] { "ActiveOverlayAcPowerScheme", "ActiveOverlayDcPowerScheme" }
                    .Select(name => Guid.TryParse(key?.GetValue(name)?.ToString(), out var guid) ? sliders.FirstOrDefault(x => x.Guid == guid) : null)
                    .ToList();
            }
        }
    }
}
