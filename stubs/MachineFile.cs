// Stand-in support: reads the machine file named by UNITINFO_MACHINE, which the stand-ins for
// WMI, Windows Forms and GPU-Z answer from. Read anew at every call.
using System;
using System.Collections.Generic;
using System.IO;

static class MachineFile
{
    /// <summary>Every section named <paramref name="section"/> (any case), in file order.</summary>
    public static List<Dictionary<string, string>> Sections(string section)
    {
        var found = new List<Dictionary<string, string>>();
        string path = Environment.GetEnvironmentVariable("UNITINFO_MACHINE");
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return found;
        Dictionary<string, string> current = null;
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                current = null;
                if (string.Equals(line.Substring(1, line.Length - 2), section, StringComparison.OrdinalIgnoreCase))
                    found.Add(current = new Dictionary<string, string>());
            }
            else if (current != null && line.Contains("="))
            {
                int eq = line.IndexOf('=');
                current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }
        return found;
    }
}
