// Stand-in for an Ethernet serial module (the device EthernetTool configures); not part of the product.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DeviceStandIn
{
    /// <summary>
    /// The old binary protocol and the FENRINIX1566 JSON protocol on one UDP port: each datagram
    /// is read by its content; answers go unicast to the sender from the port it came in on.
    /// </summary>
    public class UdpProtocol
    {
        const string JsonFlag = "FENRINIX1566";
        const byte Ok = 0x4B, PasswordWrong = 0x50, Error = 0x45;

        readonly Module module;
        readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        public UdpProtocol(Module module)
        {
            this.module = module;
        }

        public void Start(int port)
        {
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.EnableBroadcast = true;
            socket.Bind(new IPEndPoint(IPAddress.Any, port));
            Module.Log($"udp: listening on port {port}");
            new Thread(Loop) { IsBackground = true }.Start();
        }

        void Loop()
        {
            var buffer = new byte[65536];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    var data = buffer.Take(socket.ReceiveFrom(buffer, ref remote)).ToArray();
                    if (Encoding.ASCII.GetString(data.Take(JsonFlag.Length).ToArray()) == JsonFlag)
                    {
                        HandleJson(data, (IPEndPoint)remote);
                    }
                    else
                    {
                        HandleBinary(data, (IPEndPoint)remote);
                    }
                }
                catch (Exception ex)
                {
                    Module.Log($"udp: datagram from {remote} failed: {ex.Message}");
                }
            }
        }

        // DataTypeConversion.LRC: the byte that brings the sum of all bytes to 0 modulo 256.
        static byte Lrc(byte[] buffer) => (byte)-buffer.Sum(b => b);

        static string Hex(byte[] bytes) => string.Join(" ", bytes.Select(b => b.ToString("X2")));

        void HandleBinary(byte[] d, IPEndPoint from)
        {
            var s = module.Snapshot();
            if (d.SequenceEqual(new byte[] { 0xFF, 0x01, 0x01, 0x02 }))
            {
                if (!module.SearchBinary)
                {
                    Module.Log($"binary search from {from} -> silent (answers the JSON search only)");
                    return;
                }
                var reply = new byte[36];
                new byte[] { 0xFF, 0x24, 0x01 }.CopyTo(reply, 0);
                s.Ip.GetAddressBytes().CopyTo(reply, 5);
                s.Mac.CopyTo(reply, 9);
                BitConverter.GetBytes((ushort)s.Version).CopyTo(reply, 15);
                Encoding.UTF8.GetBytes(s.Name).Take(16).ToArray().CopyTo(reply, 19);
                reply[35] = Lrc(reply);
                socket.SendTo(reply, from);
                Module.Log($"binary search from {from} -> 36 bytes (ip {s.Ip}, mac {s.MacText}, version {s.Version})");
                return;
            }
            if (d.Length < 9 || d[0] != 0xFF)
            {
                Module.Log($"{d.Length} bytes from {from}: neither command nor search -> silent");
                return;
            }
            byte cmd = d[2];
            if (!d.Skip(3).Take(6).SequenceEqual(s.Mac))
            {
                Module.Log($"0x{cmd:X2} from {from} for MAC {Hex(d.Skip(3).Take(6).ToArray())} -> silent (not mine)");
                return;
            }
            int want = cmd == 0x05 ? 89 : 22;
            string user = Encoding.UTF8.GetString(d, 9, Math.Min(6, d.Length - 9)).TrimEnd('\0');
            string password = d.Length >= 21 ? Encoding.UTF8.GetString(d, 15, 6).TrimEnd('\0') : "";
            if (d.Length != want || d[1] != want - 3)
            {
                Status(from, cmd, Error, $"length {d.Length} (byte 1 = 0x{d[1]:X2}), want {want}");
            }
            else if (d.Sum(b => b) % 256 != 0)
            {
                Status(from, cmd, Error, $"bad LRC (bytes sum to 0x{d.Sum(b => b) % 256:X2})");
            }
            else if (user != s.User || password != s.Password)
            {
                Status(from, cmd, PasswordWrong, $"user/password wrong (user '{user}')");
            }
            else if (cmd == 0x03)
            {
                var answer = new byte[130];
                s.ParamBlock().CopyTo(answer, 0);
                answer[129] = Lrc(answer);
                socket.SendTo(answer, from);
                Module.Log($"0x03 read params from {from} -> 130 bytes ({s})");
            }
            else if (cmd == 0x05)
            {
                var block = d.Skip(21).Take(67).ToArray();
                string error = module.Change(state => state.ApplyBlock(block));
                string note = block.Skip(53).Take(6).SequenceEqual(s.Mac) ? "" : " (MAC in block differs, mine kept)";
                Status(from, cmd, error == null ? Ok : Error, error == null ? $"write params {module.Snapshot()}{note}" : $"write params refused: {error}");
            }
            else if (cmd == 0x02 || cmd == 0x04)
            {
                Status(from, cmd, Ok, cmd == 0x02 ? "reboot" : $"save ({s})");
            }
            else if (cmd == 0x0B)
            {
                module.FactoryReset();
                Status(from, cmd, Ok, $"factory reset ({module.Snapshot()})");
            }
            else
            {
                Status(from, cmd, Error, "unknown command");
            }
        }

        void Status(IPEndPoint to, byte cmd, byte status, string what)
        {
            socket.SendTo(new byte[] { 0xFF, 0x01, cmd, status }, to);
            Module.Log($"0x{cmd:X2} {what} from {to} -> {status:X2}");
        }

        void HandleJson(byte[] d, IPEndPoint from)
        {
            var s = module.Snapshot();
            JObject request;
            try
            {
                request = JObject.Parse(Encoding.UTF8.GetString(d).Replace(JsonFlag, ""));
            }
            catch (JsonException ex)
            {
                JsonReply(from, "", 6, null, $"unreadable JSON ({ex.Message.Split('.')[0]})");
                return;
            }
            string msg = Text(request, "MSG");
            if (msg == "SEARCH")
            {
                if (!module.SearchJson || Text(request, "TYPE") != "ETH")
                {
                    Module.Log($"JSON SEARCH (TYPE {Text(request, "TYPE")}) from {from} -> silent");
                    return;
                }
                var found = new JObject
                {
                    ["VER"] = "1.0", ["MSG"] = "SEARCH", ["ERR"] = 0, ["SN"] = s.MacText.Replace(" ", ""), ["MDL"] = s.Name,
                    ["IP"] = s.Ip.ToString(), ["MAC"] = s.MacText, ["DEV"] = s.Name, ["BVER"] = "1.0",
                    ["SVER"] = s.Version.ToString(), ["HVER"] = "1.0", ["ETHVER"] = s.Version.ToString(),
                    ["USER_PARA_ADDR"] = s.ParaAddr, ["USER_WEB_ADDR"] = s.WebAddr, ["FLAG"] = s.Flag
                };
                var bytes = Encoding.UTF8.GetBytes(JsonFlag + found.ToString(Formatting.None) + JsonFlag);
                socket.SendTo(bytes, from);
                Module.Log($"JSON SEARCH from {from} -> {bytes.Length} bytes (mac {s.MacText}, flag {s.Flag})");
                return;
            }
            var mac = DeviceState.ParseMac(Text(request, "MAC"));
            if (mac == null || !mac.SequenceEqual(s.Mac))
            {
                Module.Log($"JSON {msg} from {from} for MAC {Text(request, "MAC")} -> silent (not mine)");
                return;
            }
            var cmd = request["CMD"];
            string cmdText = Text(request, "CMD");
            if (msg != "GETPARA" && msg != "SETPARA" && msg != "CONTROL")
            {
                JsonReply(from, msg, 1, null, "unknown MSG");
            }
            else if (Text(request, "TYPE") != "JSON")
            {
                JsonReply(from, msg, 2, null, $"TYPE {Text(request, "TYPE")}");
            }
            else if (Text(request, "USER") != s.User || Text(request, "PSW") != s.Password)
            {
                JsonReply(from, msg, 4, null, "user/password wrong");
            }
            else if (msg == "GETPARA" && cmdText == "IP")
            {
                var answer = new JObject
                {
                    ["TYPE"] = s.Mode, ["IP"] = s.Ip.ToString(), ["SM"] = s.Mask.ToString(), ["GW"] = s.Gateway.ToString(),
                    ["DEV"] = s.Name, ["USER"] = s.User, ["PSW"] = s.Password
                };
                JsonReply(from, msg, 0, answer, s.ToString());
            }
            else if (msg == "SETPARA" && cmd is JObject set && Text(set, "CMDTYPE") == "IP")
            {
                string type = Text(set, "TYPE");
                var ip = DeviceState.ParseIp(Text(set, "IP"));
                var mask = DeviceState.ParseIp(Text(set, "SM"));
                var gateway = DeviceState.ParseIp(Text(set, "GW"));
                string error = type != "STATIC" && type != "DHCP" ? $"TYPE {type}"
                    : ip == null || mask == null || gateway == null ? "IP, SM or GW is not an address"
                    : module.Change(state => state.Apply(type == "DHCP", ip, mask, gateway, state.WebPort));
                JsonReply(from, msg, error == null ? 0 : 5, "IP", error ?? module.Snapshot().ToString());
            }
            else if (msg == "CONTROL" && cmdText == "RESET")
            {
                JsonReply(from, msg, 0, cmdText, "reboot");
            }
            else if (msg == "CONTROL" && cmdText == "RELOAD")
            {
                module.FactoryReset();
                JsonReply(from, msg, 0, cmdText, $"factory reset ({module.Snapshot()})");
            }
            else
            {
                JsonReply(from, msg, 3, null, $"CMD {cmd?.ToString(Formatting.None)}");
            }
        }

        // ERR replies carry no CMD: GETPARA's answer (QueryACKCmd) reads CMD as an object.
        void JsonReply(IPEndPoint to, string msg, int err, JToken cmd, string what)
        {
            var reply = new JObject { ["VER"] = "1.0", ["MSG"] = msg, ["ERR"] = err, ["TYPE"] = "JSON" };
            if (cmd != null)
            {
                reply["CMD"] = cmd;
            }
            reply["MAC"] = module.Snapshot().MacText;
            socket.SendTo(Encoding.UTF8.GetBytes(JsonFlag + reply.ToString(Formatting.None) + JsonFlag), to);
            Module.Log($"JSON {msg} {(cmd is JValue v ? v + " " : "")}{what} from {to} -> ERR {err}");
        }

        static string Text(JObject o, string name) => o[name]?.Type == JTokenType.String ? (string)o[name] : null;
    }
}
