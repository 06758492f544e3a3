// Stand-in for WMI (System.Management) where Windows is missing: answers
// "SELECT * FROM <class>" in a scope with the [scope:Class] sections of the machine file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, string> Properties;
        internal ManagementBaseObject(Dictionary<string, string> properties)
        {
            Properties = properties;
        }
        /// <summary>True/False as bool, other values as string, an unlisted property as null.</summary>
        public object this[string propertyName] => GetPropertyValue(propertyName);
        public object GetPropertyValue(string propertyName)
        {
            // An unlisted property gives null here, unlike System.Management, which throws a
            // ManagementException.
            if (!Properties.TryGetValue(propertyName, out var value))
                return null;
            // Every value comes back as bool or string, not the typed values real WMI returns.
            return bool.TryParse(value, out var flag) ? (object)flag : value;
        }
    }
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> Objects;
        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            Objects = objects;
        }
        public IEnumerator GetEnumerator() => Objects.GetEnumerator();
    }
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string Scope;
        private readonly string Query;
        public ManagementObjectSearcher(string scope, string queryString)
        {
            Scope = scope;
            Query = queryString;
        }
        public ManagementObjectCollection Get()
        {
            string wmiClass = Query.Split(' ').Last();
            return new ManagementObjectCollection(MachineFile.Sections(Scope + ":" + wmiClass)
                .Select(x => new ManagementBaseObject(x)).ToList());
        }
        public void Dispose()
        {
        }
    }
}
