// Stand-in for an Ethernet serial module (the device EthernetTool configures); not part of the product.
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// The module's settings; the factory defaults are a second instance (Clone).
    /// </summary>
    public class DeviceState
    {
        public IPAddress Ip = IPAddress.Parse("198.51.100.20");
        public IPAddress Mask = IPAddress.Parse("255.255.255.0");
        public IPAddress Gateway = IPAddress.Parse("198.51.100.1");
        public bool Dhcp;
        public int WebPort = 80;
        public string User = "admin";
        public string Password = "admin";
        public string Name = "ETH-MODULE";
        public byte[] Mac = ParseMac("02 00 5E 10 00 20");
        public int Version = 1034;
        public string Flag = "ETHA1";
        public string WebAddr = "0x08040000";
        public string ParaAddr = "0x080F0000";
        // The parameter block as last written: the bytes the stand-in does not interpret come back as written.
        public byte[] Block = new byte[67];

        public DeviceState Clone()
        {
            var copy = (DeviceState)MemberwiseClone();
            copy.Mac = (byte[])Mac.Clone();
            copy.Block = (byte[])Block.Clone();
            return copy;
        }

        public string MacText => string.Join(" ", Mac.Select(b => b.ToString("X2")));

        public string Mode => Dhcp ? "DHCP" : "STATIC";

        // The upgrade mark: the first 4 bytes of FLAG, NUL padded.
        public byte[] Mark => Encoding.ASCII.GetBytes(Flag).Concat(new byte[4]).Take(4).ToArray();

        public override string ToString() => $"ip={Ip} mask={Mask} gw={Gateway} {Mode.ToLowerInvariant()} port={WebPort}";

        /// <summary>The 67-byte block that starts the read-parameters answer.</summary>
        public byte[] ParamBlock()
        {
            var block = (byte[])Block.Clone();
            block[3] = (byte)(Dhcp ? block[3] & 0x7F : block[3] | 0x80);
            block[6] = (byte)(WebPort & 0xFF);
            block[7] = (byte)(WebPort >> 8);
            Ip.GetAddressBytes().Reverse().ToArray().CopyTo(block, 9);
            Gateway.GetAddressBytes().Reverse().ToArray().CopyTo(block, 13);
            Mask.GetAddressBytes().Reverse().ToArray().CopyTo(block, 17);
            Mac.CopyTo(block, 53);
            return block;
        }

        /// <summary>Applies a written block; null when done, else why it was refused.</summary>
        public string ApplyBlock(byte[] block)
        {
            IPAddress At(int i) => new IPAddress(block.Skip(i).Take(4).Reverse().ToArray());
            string error = Apply((block[3] & 0x80) == 0, At(9), At(17), At(13), block[6] + block[7] * 256);
            if (error == null)
            {
                Block = (byte[])block.Clone();
            }
            return error;
        }

        public string Apply(bool dhcp, IPAddress ip, IPAddress mask, IPAddress gateway, int port)
        {
            var m = mask.GetAddressBytes().Aggregate(0u, (a, b) => a << 8 | b);
            string error = !IsHost(ip) ? $"bad ip {ip}"
                : m == 0 || (~m & (~m + 1)) != 0 ? $"bad mask {mask}"
                : !gateway.Equals(IPAddress.Any) && !IsHost(gateway) ? $"bad gateway {gateway}"
                : port < 1 || port > 65535 ? $"bad web port {port}" : null;
            if (error == null)
            {
                (Dhcp, Ip, Mask, Gateway, WebPort) = (dhcp, ip, mask, gateway, port);
            }
            return error;
        }

        static bool IsHost(IPAddress ip)
        {
            var b = ip.GetAddressBytes();
            return b[0] != 0 && b[0] != 127 && b[0] < 224;
        }

        /// <summary>Dotted quad only ("1" or "1.2.3" are refused, unlike IPAddress.Parse); null otherwise.</summary>
        public static IPAddress ParseIp(string text)
        {
            var parts = (text ?? "").Split('.');
            bool ok = parts.Length == 4 && parts.All(p => p.Length > 0 && p.Length <= 3 && p.All(char.IsAsciiDigit) && int.Parse(p) <= 255);
            return ok ? new IPAddress(parts.Select(byte.Parse).ToArray()) : null;
        }

        /// <summary>Twelve hex digits with any separators (or none); null otherwise.</summary>
        public static byte[] ParseMac(string text)
        {
            var hex = new string((text ?? "").Where(Uri.IsHexDigit).ToArray());
            return hex.Length == 12 ? Convert.FromHexString(hex) : null;
        }
    }
}
