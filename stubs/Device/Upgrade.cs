// Stand-in for an Ethernet serial module (the device EthernetTool configures); not part of the product.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// The boot loader's upgrade: magic packet on UDP 9, BOOTP request / reply on 68 / 67,
    /// read request to the program's port 69, data blocks and acknowledgements on 13633.
    /// </summary>
    public class Upgrade
    {
        // DataTypeConversion.Encrypt / Decrypt: byte i XOR Key[i % Key.Length].
        static readonly byte[] Key = Encoding.ASCII.GetBytes("FENRINIX1566");

        readonly Module module;
        UdpClient bootp;
        int busy;

        public Upgrade(Module module)
        {
            this.module = module;
        }

        static UdpClient Bind(IPAddress address, int port)
        {
            var client = new UdpClient(AddressFamily.InterNetwork);
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.EnableBroadcast = true;
            client.Client.Bind(new IPEndPoint(address, port));
            return client;
        }

        public void Start()
        {
            var discard = Bind(IPAddress.Any, 9);
            bootp = Bind(IPAddress.Any, 68);
            Module.Log("upgrade: listening on ports 9 and 68");
            new Thread(() =>
            {
                while (true)
                {
                    var d = Receive(discard, 0, out var from);
                    if (d == null)
                    {
                        continue;
                    }
                    var mac = module.Snapshot().Mac;
                    var magic = new byte[] { 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA }.Concat(mac).Concat(mac).Concat(mac).Concat(mac);
                    if (!d.SequenceEqual(magic))
                    {
                        Module.Log($"upgrade: {d.Length} bytes on port 9 from {from}, not my magic packet -> ignored");
                    }
                    else if (Interlocked.CompareExchange(ref busy, 1, 0) != 0)
                    {
                        Module.Log($"upgrade: magic packet from {from} -> ignored (a transfer is running)");
                    }
                    else
                    {
                        Module.Log($"upgrade: magic packet from {from}");
                        new Thread(Session) { IsBackground = true }.Start();
                    }
                }
            }) { IsBackground = true }.Start();
        }

        static byte[] Receive(UdpClient client, int milliseconds, out IPEndPoint from)
        {
            from = new IPEndPoint(IPAddress.Any, 0);
            client.Client.ReceiveTimeout = milliseconds;
            try
            {
                return client.Receive(ref from);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        void Session()
        {
            try
            {
                var image = Transfer(module.Snapshot());
                if (image != null)
                {
                    Process(image, module.Snapshot());
                }
            }
            catch (Exception ex)
            {
                Module.Log($"upgrade: failed: {ex.Message}");
            }
            Interlocked.Exchange(ref busy, 0);
        }

        byte[] Transfer(DeviceState s)
        {
            var request = new byte[300];
            new byte[] { 1, 1, 6, 0 }.CopyTo(request, 0);
            RandomNumberGenerator.Fill(request.AsSpan(4, 4));
            s.Ip.GetAddressBytes().CopyTo(request, 12);
            s.Mac.CopyTo(request, 28);
            s.Mark.CopyTo(request, 44);
            // Without a default route Linux sends 255.255.255.255 only from a socket bound to an address.
            var addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork).DefaultIfEmpty(IPAddress.Any).ToList();
            byte[] reply = null;
            IPEndPoint from = null;
            for (int attempt = 1; attempt <= 3 && reply == null; attempt++)
            {
                foreach (var address in addresses)
                {
                    using (var client = Bind(address, 68))
                    {
                        client.Send(request, request.Length, new IPEndPoint(IPAddress.Broadcast, 67));
                    }
                }
                Module.Log($"upgrade: BOOTP request {attempt}/3, mark '{Encoding.ASCII.GetString(s.Mark).TrimEnd('\0')}', " +
                           $"from {string.Join(", ", addresses)}:68 -> 255.255.255.255:67");
                for (var end = DateTime.Now.AddSeconds(2); reply == null && DateTime.Now < end;)
                {
                    var d = Receive(bootp, 200, out from);
                    reply = d != null && d.Length >= 236 && d[0] == 2 && d.AsSpan(4, 4).SequenceEqual(request.AsSpan(4, 4)) ? d : null;
                }
            }
            if (reply == null)
            {
                Module.Log("upgrade: no BOOTP reply -> gave up");
                return null;
            }
            var server = new IPAddress(reply.AsSpan(20, 4));
            string file = Encoding.ASCII.GetString(reply, 108, 128).Split('\0')[0];
            Module.Log($"upgrade: BOOTP reply from {from}: device ip {new IPAddress(reply.AsSpan(16, 4))}, server {server}, file '{file}'");

            var rrq = new byte[] { 0, 1 }.Concat(Encoding.ASCII.GetBytes(file + "\0octet\0")).ToArray();
            var image = new MemoryStream();
            image.Write(s.Mark);
            using (var tftp = Bind(IPAddress.Any, 13633))
            {
                int expected = 1;
                for (int attempt = 1; attempt <= 3 && expected == 1; attempt++)
                {
                    tftp.Send(rrq, rrq.Length, new IPEndPoint(server, 69));
                    Module.Log($"upgrade: read request {attempt}/3 '{file}' octet ({rrq.Length} bytes) -> {server}:69");
                    for (byte[] d; (d = Receive(tftp, expected == 1 ? 3000 : 20000, out from)) != null;)
                    {
                        int block = d.Length >= 4 && d[0] == 0 && d[1] == 3 && from.Address.Equals(server) ? d[2] * 256 + d[3] : -1;
                        if (block != expected && block != expected - 1)
                        {
                            Module.Log($"upgrade: {d.Length} bytes from {from}" + (block < 0 ? ", not a data block" : $", block {block}, want {expected}") + " -> ignored");
                            continue;
                        }
                        tftp.Send(new byte[] { 0, 4, d[2], d[3] }, 4, from);
                        if (block == expected - 1)
                        {
                            Module.Log($"upgrade: block {block} again -> ack");
                            continue;
                        }
                        image.Write(d, 4, d.Length - 4);
                        Module.Log($"upgrade: block {block} ({d.Length - 4} bytes) from {from} -> ack");
                        expected++;
                        if (d.Length - 4 < 512)
                        {
                            Module.Log($"upgrade: transfer complete, {block} blocks, image {image.Length} bytes with the mark");
                            return image.ToArray();
                        }
                    }
                }
                Module.Log(expected == 1 ? "upgrade: no data block -> gave up" : $"upgrade: nothing after block {expected - 1} -> gave up");
                return null;
            }
        }

        void Process(byte[] image, DeviceState s)
        {
            Directory.CreateDirectory(module.OutDir);
            var flag = Encoding.ASCII.GetBytes(s.Flag);
            if (!image.AsSpan().StartsWith(flag))
            {
                string path = Path.Combine(module.OutDir, "firmware.bin");
                File.WriteAllBytes(path, image);
                Module.Log($"upgrade: firmware {image.Length} bytes sha256 {Convert.ToHexString(SHA256.HashData(image)).ToLowerInvariant()} -> {path}");
                return;
            }
            var plain = image.Skip(flag.Length).Select((b, i) => (byte)(b ^ Key[i % Key.Length])).ToArray();
            var header = JObject.Parse(Encoding.UTF8.GetString(plain, 0, Math.Min(4096, plain.Length)).Split('\0')[0]);
            Module.Log($"upgrade: FLAG '{s.Flag}' image, {plain.Length} bytes decrypted, header {header.ToString(Formatting.None)}");
            long len = (long?)header["len"] ?? -1;
            int type = (int?)header["firmware_type"] ?? 0;
            string address = type == 1 ? s.WebAddr : type == 2 ? s.ParaAddr : null;
            bool fits = len >= 0 && 4096 + len <= plain.Length;
            var body = fits ? plain.Skip(4096).Take((int)len).ToArray() : new byte[0];
            long sum = body.Sum(b => (long)b);
            bool ok = Check("len", fits, $"{len}, {Math.Max(0, plain.Length - 4096)} bytes after the 4096-byte header")
                & Check("offset", (int?)header["offset"] == 4096, $"{header["offset"]}")
                & Check("crc", fits && (long?)header["crc"] == sum, $"{header["crc"]}, body sums to {sum}")
                & Check("flag", (string)header["flag"] == s.Flag, $"'{header["flag"]}', mine '{s.Flag}'")
                & Check("firmware_type", address != null, $"{type}: 1 web, 2 parameters")
                & Check("image_Addr", address != null && (string)header["image_Addr"] == address, $"'{header["image_Addr"]}', mine '{address}'");
            if (ok)
            {
                Unpack(body, Path.Combine(module.OutDir, type == 1 ? "web" : "para"));
            }
            else
            {
                Module.Log("upgrade: image refused");
            }
        }

        static bool Check(string what, bool ok, string detail)
        {
            Module.Log($"upgrade: check {what}: {(ok ? "ok" : "FAIL")} ({detail})");
            return ok;
        }

        /// <summary>123.bin: uint32 count, then per entry uint16 name length, UTF-8 name, uint32 length, data (LE).</summary>
        static void Unpack(byte[] packed, string target)
        {
            var entries = new List<(string Name, byte[] Data)>();
            var reader = new BinaryReader(new MemoryStream(packed));
            for (uint i = 0, count = reader.ReadUInt32(); i < count; i++)
            {
                string name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16()));
                int size = checked((int)reader.ReadUInt32());
                var data = reader.ReadBytes(size);
                entries.Add(data.Length == size ? (name, data) : throw new EndOfStreamException($"entry '{name}' truncated"));
            }
            if (Directory.Exists(target))
            {
                Directory.Delete(target, true);
            }
            Directory.CreateDirectory(target);
            Module.Log($"upgrade: unpacking {entries.Count} entries into {target}");
            foreach (var (name, data) in entries)
            {
                if (name.Length == 0 || name.StartsWith("/") || name.Split('/', '\\').Contains(".."))
                {
                    Module.Log($"upgrade:   '{name}' refused (leaves the folder)");
                    continue;
                }
                string outName = name.EndsWith(".gz") ? name.Substring(0, name.Length - 3) : name;
                var content = data;
                if (outName != name)
                {
                    var plain = new MemoryStream();
                    new GZipStream(new MemoryStream(data), CompressionMode.Decompress).CopyTo(plain);
                    content = plain.ToArray();
                }
                string path = Path.Combine(target, outName.Replace('\\', '/'));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, content);
                Module.Log($"upgrade:   {outName} {content.Length} bytes" + (outName != name ? $" (gunzipped from {name}, {data.Length} bytes)" : ""));
            }
        }
    }
}
