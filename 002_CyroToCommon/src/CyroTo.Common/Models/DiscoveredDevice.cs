/*
 * A get-only description of a device found on the network. The constructor requires IP, mac, sn
 * and name and normalizes the MAC, and Id mirrors Sn.
 */
using System;
using System.Buffers;
using System.Net;
using System.Net.NetworkInformation;
using CyroTo.Utils;

namespace CyroTo.Models
{
    public class DiscoveredDevice
    {
        private PhysicalAddress mac;

        public DiscoveredDevice(IPAddress iP, string mac, string sn, string name, string ver)
        {
            if (string.IsNullOrEmpty(mac)) throw new ArgumentException("message", nameof(mac));
            if (string.IsNullOrEmpty(sn)) throw new ArgumentException("message", nameof(sn));
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("message", nameof(name));

            IP = iP ?? throw new ArgumentNullException(nameof(iP));
            string washedMac;
            // Example: 00:11:22:aa:bb:cc washes to 001122aabbcc and, once uppercased, parses to an
            // address whose MAC text is 001122AABBCC.
            if (TextUtil.TryWashingMacString(mac, out washedMac))
            {
                this.mac = PhysicalAddress.Parse(washedMac.ToUpperInvariant());
            }
            else
            {
                // A MAC without exactly twelve hex digits is not an error; MAC then reports
                // PhysicalAddress.None.
                this.mac = PhysicalAddress.None;
            }

            Sn = sn;
            Name = name;
            Ver = ver;
        }

        public IPAddress IP { get; }

        public string Id { get => Sn; }

        public string MAC { get => mac.ToString(); }

        public string Sn { get; }

        public string Name { get; }

        public string Ver { get; }
    }
}
