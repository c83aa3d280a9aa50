// Stand-in for WMI (System.Management): Mono's throws NotImplementedException. Only the members the
// program calls; Win32_NetworkAdapterConfiguration answers from this machine's network interfaces,
// other WMI classes throw NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    public class PropertyDataCollection
    {
        readonly Dictionary<string, object> values;
        internal PropertyDataCollection(Dictionary<string, object> values) { this.values = values; }
        public PropertyData this[string name]
        {
            get
            {
                object v;
                if (!values.TryGetValue(name, out v)) throw new ManagementException("Not found");
                return new PropertyData { Value = v };
            }
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementObject : IDisposable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly string path;

        internal ManagementObject(Dictionary<string, object> values) { foreach (var kv in values) this.values[kv.Key] = kv.Value; }
        public ManagementObject(string path) { this.path = path; }

        public object this[string name] { get { return Properties[name].Value; } }
        public PropertyDataCollection Properties { get { return new PropertyDataCollection(values); } }
        public object GetPropertyValue(string name) { return this[name]; }
        /// <summary>
        /// Always throws NotSupportedException here; the real Get loads the object's properties
        /// from WMI through its path.
        /// </summary>
        public void Get() { throw new NotSupportedException("WMI object " + path + " is not available."); }
        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(List<ManagementObject> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public void Dispose() { }
    }

    public class ManagementClass : IDisposable
    {
        readonly string className;
        public ManagementClass(string className) { this.className = className; }

        public ManagementObjectCollection GetInstances()
        {
            // Only Win32_NetworkAdapterConfiguration is answered, and only with IPEnabled,
            // MacAddress and Description, built from .NET's NetworkInterface list with loopback
            // skipped; every other class throws, whereas real WMI queries any class.
            if (!string.Equals(className, "Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("WMI class " + className + " is not available.");
            var list = new List<ManagementObject>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                bool ipEnabled = ni.OperationalStatus == OperationalStatus.Up && ni.GetIPProperties().UnicastAddresses.Count > 0;
                list.Add(new ManagementObject(new Dictionary<string, object> {
                    { "IPEnabled", ipEnabled },
                    { "MacAddress", string.Join(":", mac.Select(b => b.ToString("X2")).ToArray()) },
                    { "Description", ni.Description } }));
            }
            return new ManagementObjectCollection(list);
        }

        public void Dispose() { }
    }
}
