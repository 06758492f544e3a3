/*
 * Pairs a power slider's display name with its scheme Guid.
 */
using System;

namespace GARVERA.UnitInfo.Helper
{
    public class PowerSlider
    {
        public string Name { get; set; }
        public Guid Guid { get; set; }
    }
}
