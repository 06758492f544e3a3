using Xunit;

public class ExtraTests
{
    [Fact]
    public void ProductInfo_reads_model_SKU_serial_and_name()
    {
        var extra = Machine.Run(Machine.Wmi("Win32_ComputerSystem", "Model=20W0003QUS", "SystemSKUNumber=LENOVO_MT_20W0") +
            Machine.Wmi("Win32_ComputerSystemProduct", "IdentifyingNumber=PF2ABCDE", "Version=ThinkPad T14"),
            "Query_Ext_ProductInfo").test_machine_setting;
        Assert.Equal(("20W0003QUS", "LENOVO_MT_20W0", "PF2ABCDE", "ThinkPad T14"),
            (extra.product_model, extra.product_sku, extra.product_sn, extra.product_name));
    }

    [Fact]
    public void TjMax_reads_the_native_value_when_mapped()
    {
        Assert.Equal(100, Machine.Run("[UnitInfoExt]\nTjMax=100\n", "Query_Ext_TjMax").test_machine_setting.cpu_tjmax);
    }
}
