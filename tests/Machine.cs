using System;
using System.IO;
using System.Linq;
using GARVERA.UnitInfo;
using GARVERA.UnitInfo.Entity;
using Xunit;

// The machine file is named by a process-wide environment variable.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Machine
{
    /// <summary>Points the stand-ins at a machine file holding <paramref name="ini"/>.</summary>
    public static void Use(string ini)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, ini);
        Environment.SetEnvironmentVariable("UNITINFO_MACHINE", file);
    }

    /// <summary>GetInfo in strict mode, on that machine, with only the named collectors mapped true.</summary>
    public static UnitDataSet Run(string ini, params string[] collectors)
    {
        Use(ini);
        return new UnitInfoHelper().GetInfo(collectors.ToDictionary(x => x, x => true), true, false);
    }

    /// <summary>One WMI instance of root\cimv2.</summary>
    public static string Wmi(string wmiClass, params string[] properties) =>
        $"[root\\cimv2:{wmiClass}]\n" + string.Join("\n", properties) + "\n";
}
