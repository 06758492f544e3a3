/*
 * Runs the default collectors, logs to the console, skips collectors that fail, and prints the
 * result as XML.
 */
using System;
using System.Xml.Serialization;
using GARVERA.UnitInfo;
using GARVERA.UnitInfo.Entity;

static class Program
{
    static void Main()
    {
        var unitInfo = new UnitInfoHelper(Console.WriteLine).GetInfo(null, false, true);
        new XmlSerializer(typeof(UnitDataSet)).Serialize(Console.Out, unitInfo);
        Console.WriteLine();
    }
}
