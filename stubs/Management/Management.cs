// Stand-in for System.Management (WMI) where the OS is not Windows: Mono's throws NotImplementedException.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
    /// <summary>Only "Win32_NetworkAdapterConfiguration", read from the machine's interfaces.</summary>
    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            // Unlike System.Management, which can query any WMI class, this stub serves only this
            // one class and throws NotSupportedException for every other path.
            if (path != "Win32_NetworkAdapterConfiguration")
            {
                throw new NotSupportedException(path);
            }
            var objects = new List<ManagementObject>();
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                var ipv4 = adapter.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork).ToList();
                objects.Add(new ManagementObject(new Dictionary<string, object>
                {
                    ["Description"] = adapter.Description,
                    ["ipEnabled"] = adapter.OperationalStatus == OperationalStatus.Up && ipv4.Count > 0,
                    ["IPAddress"] = ipv4.Select(a => a.Address.ToString()).ToArray(),
                    ["IPSubnet"] = ipv4.Select(a => a.IPv4Mask.ToString()).ToArray(),
                }));
            }
            return new ManagementObjectCollection(objects);
        }
    }

    public class ManagementObject
    {
        private readonly IDictionary<string, object> properties;

        internal ManagementObject(IDictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// A property that isn't set above throws KeyNotFoundException here, while the real class
        /// throws ManagementException.
        /// </summary>
        public object this[string propertyName] => properties[propertyName];
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator() => objects.GetEnumerator();
    }
}
