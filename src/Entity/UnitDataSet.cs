/*
 * Root object serialized to XML, holding the hardware, software and machine-setting parts.
 */
namespace GARVERA.UnitInfo.Entity
{
    public class UnitDataSet
    {
        public HWInfo product_hardware_subject { get; set; }
        public SWInfo product_software_subject { get; set; }
        public ExtraInfo test_machine_setting { get; set; }
    }
}
