/*
 * Discovers devices by UDP broadcast on each usable IPv4 address of the machine. BroadcastManager
 * lists adapter addresses and creates one BroadcastClass per address. Each instance binds a socket
 * to its address and the caller's local port, sends one broadcast probe, then polls for replies
 * until the caller's token is cancelled. Replies are parsed into a DiscoveredDevice, either from a
 * fixed 36-byte binary frame or from JSON depending on the protocol flag, and passed to the
 * caller's callback. SendBroadcast awaits every instance's Stop, so a search ends only after
 * cancellation, and then empties the shared list.
 */
using EthernetTool.Commn;
using EthernetTool.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EthernetTool.Communication
{
    class BroadcastManager
    {
        /// <summary>
        /// Static, so every BroadcastManager shares this one list; it holds the instances of the
        /// running search and is emptied when that search ends.
        /// </summary>
        static IList<BroadcastClass> broadcastClasses = new List<BroadcastClass>();

        public Task StartSearch(CancellationToken token, Func<DiscoveredDevice, Task> func, string searchPro, int LocalPort, int ProtocolFlag)
        {
            return SendBroadcast(token, func, LocalPort, ProtocolFlag, searchPro);
        }


        /// <summary>
        /// Each constructor starts its send and receive loops, so earlier instances are already
        /// running while later ones are still being built.
        /// </summary>
        private async Task SendBroadcast(CancellationToken token,
                                         Func<DiscoveredDevice, Task> func,
                                         int LocalPort, int ProtocolFlag,
                                         string searchPro = "www.device.example:48899")
        {
            try
            {
                foreach (var (adapter, ip) in BroadcastAllNetwork())
                {
                    var broadcast = new BroadcastClass(adapter.Name,
                                                       ip.Address,
                                                       LocalPort,
                                                       searchPro,
                                                       token,
                                                       ProtocolFlag,
                                                       CreateDiscoveredFunc(func));
                    broadcastClasses.Add(broadcast);
                }

                // Stop waits for each receive loop, and that loop exits only when token is
                // cancelled, so this await lasts for the whole search.
                await Task.WhenAll(broadcastClasses.Select(i => i.Stop()));
                broadcastClasses.Clear();
                MainForm.serilogWrapper.Debug("end broadcast", "DefaultDebug");
            }
            catch (Exception ex)
            {
                MainForm.serilogWrapper.Error($"SendBroadcast:", ex, "DefaultError");
                // Reached when building an instance fails, for example when a bind throws;
                // instances already created are still stopped and removed, which also waits for
                // cancellation.
                await Task.WhenAll(broadcastClasses.Select(i => i.Stop()));
                broadcastClasses.Clear();
            }
        }

        private Func<DiscoveredDevice, Task> CreateDiscoveredFunc(Func<DiscoveredDevice, Task> func)
        {
            return d => func(d);

        }

        /// <summary>
        /// Yields one entry per IPv4 address whose duplicate-address state is Preferred, so an
        /// adapter with two such addresses gets two sockets and an adapter with none gets no
        /// socket.
        /// </summary>
        private IEnumerable<(NetworkInterface, UnicastIPAddressInformation)> BroadcastAllNetwork()
        {
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                foreach (UnicastIPAddressInformation ip in adapterProperties.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily != AddressFamily.InterNetwork ||
                        !IsPreferred(ip))
                        continue;

                    yield return (adapter, ip);
                }
            }
        }

        // Mono does not implement DuplicateAddressDetectionState: take it as Preferred there
        private static bool IsPreferred(UnicastIPAddressInformation ip)
        {
            try
            {
                return ip.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Preferred;
            }
            catch (NotImplementedException)
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Owns one UDP socket bound to a single local address and port, plus a send task and a receive
    /// task that start in the constructor and share that socket.
    /// </summary>
    class BroadcastClass
    {
        private Socket socket;
        private Task SendTask;
        private Task ReceiveTask;
        private readonly string adapterName;
        private readonly string searchPro;
        private readonly CancellationToken token;
        private readonly Func<DiscoveredDevice, Task> func;
        private readonly Encoding encoding;

        /// <summary>
        /// Probe destination port when searchPro has no port part.
        /// </summary>
        private const int REMOTE_PORT = 1566;
        private int ProtocolFlag;
        private string LocalIp;
        private int LocalPort;
        public BroadcastClass(
            string adapterName,
            IPAddress bindAddress,
            int bindPort,
            string searchPro,
            CancellationToken token,
            int ProtocolFlag,
            Func<DiscoveredDevice, Task> func,
            Encoding encoding = null)
        {
            this.searchPro = searchPro;
            this.token = token;
            this.func = func ?? throw new ArgumentNullException(nameof(func));
            this.adapterName = adapterName;
            this.ProtocolFlag = ProtocolFlag;
            this.LocalIp = bindAddress.ToString();
            this.LocalPort = bindPort;

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

            var localIP = new IPEndPoint(bindAddress, bindPort);
            // Binding to the adapter's own address ties probe and replies to that adapter; a port
            // already in use throws here, and SendBroadcast catches it.
            socket.Bind(localIP);

            this.encoding = encoding ?? Encoding.UTF8;

            MainForm.serilogWrapper.Debug($"start broadcast[{adapterName}] {bindAddress} {bindPort}", "DefaultDebug");

            // Both loops run on the thread pool; because the socket is already bound, replies are
            // queued even if the probe goes out before Receive starts polling.
            ReceiveTask = Task.Run(Receive);
            SendTask = Task.Run(BroadcastMessage);
        }

        /// <summary>
        /// Call only once token is cancelled or about to be: SendTask finishes after one send, but
        /// ReceiveTask ends only on cancellation. Afterwards the socket and tasks are released and
        /// the instance can't be used again.
        /// </summary>
        public async Task Stop()
        {
            await SendTask;
            await ReceiveTask;

            socket.Close();
            SendTask.Dispose();
            ReceiveTask.Dispose();

            SendTask = null;
            ReceiveTask = null;

            socket.Dispose();
            socket = null;
        }

        private async Task Receive()
        {
            // Sized to the socket's receive buffer so any queued datagram fits.
            var buffer = new byte[socket.ReceiveBufferSize];

            while (true)
            {
                if (token.IsCancellationRequested)
                    break;

                // Polling keeps the loop free to notice cancellation; ReceiveFrom then has data
                // waiting, and the Sleep(10) below paces the loop.
                if (socket.Available > 0)
                {
                    try
                    {
                        if (ProtocolFlag == 0)
                        {

                            // ReceiveFrom overwrites remote with the sender's endpoint, so this
                            // port only gives the endpoint its type.
                            EndPoint remote = new IPEndPoint(IPAddress.Any, 1901);
                            var length = socket.ReceiveFrom(buffer, ref remote);
                            var resultBuf = buffer.AsSpan().Slice(0, length);
                            // Spaces removed, so byte n of the frame starts at character 2n of
                            // hex.
                            string hex = DataTypeConversion.ByteToHexStr(resultBuf.ToArray()).Replace(" ", "");

                            DiscoveredDevice discovered = new DiscoveredDevice();
                            // Datagrams of any other length are dropped without logging.
                            if (length == 36)
                            {
                                MainForm.serilogWrapper.Debug($"recv broadcast[{adapterName}] {length} {Environment.NewLine}" + hex, "DefaultDebug");
                                // Header must be bytes FF 24 01 at offsets 0 to 2, compared as
                                // uppercase hex text.
                                if (hex.Substring(0, 2) == "FF" && hex.Substring(2, 2) == "24" && hex.Substring(4, 2) == "01")
                                {
                                    // IPv4 address from bytes 5 to 8 as decimal octets, e.g. C0 A8
                                    // 01 0A gives 192.168.1.10.
                                    discovered.IP = int.Parse(hex.Substring(10, 2), NumberStyles.HexNumber) + "." + int.Parse(hex.Substring(12, 2), NumberStyles.HexNumber) + "." + int.Parse(hex.Substring(14, 2), NumberStyles.HexNumber) + "." + int.Parse(hex.Substring(16, 2), NumberStyles.HexNumber);
                                    // MAC from bytes 9 to 14, kept as space-separated hex pairs.
                                    discovered.MAC = hex.Substring(18, 2) + " " + hex.Substring(20, 2) + " " + hex.Substring(22, 2) + " " + hex.Substring(24, 2) + " " + hex.Substring(26, 2) + " " + hex.Substring(28, 2);
                                    // Version from bytes 15 and 16, low byte first: bytes 02 01
                                    // give 2 + 1*256 = 258.
                                    discovered.ETHVersion = (int.Parse(hex.Substring(30, 2), NumberStyles.HexNumber) + int.Parse(hex.Substring(32, 2), NumberStyles.HexNumber) * 256) + "";
                                    // Name from the 16 bytes 19 to 34 with NUL padding removed;
                                    // bytes 3, 4, 17, 18 and 35 are not read.
                                    discovered.DevName = DataTypeConversion.ConvertHexToString(hex.Substring(38, 32), null).Replace("\0", "");
                                    discovered.ProtolFlag = 0;
                                    discovered.LocalIP = LocalIp;
                                    discovered.LocalPort = LocalPort;
                                    // Port comes from the actual sender, not from the frame.
                                    discovered.DevPort = ((IPEndPoint)remote).Port;
                                    await func(discovered);
                                }
                            }
                        }
                        else
                        {
                            EndPoint remote = new IPEndPoint(IPAddress.Any, REMOTE_PORT);
                            var length = socket.ReceiveFrom(buffer, ref remote);
                            var s = encoding.GetString(buffer, 0, length);
                            MainForm.serilogWrapper.Debug($"recv broadcast[{adapterName}] {length} {s}", "DefaultDebug");

                            // Strips a fixed marker text to leave the JSON body; an empty or
                            // non-JSON body fails here or on the next line, and the catch below
                            // logs it.
                            var content = s.Replace("FENRINIX1566", "");
                            var discovered = JsonConvert.DeserializeObject<DiscoveredDevice>(content);
                            // Sender address and port replace any IP and port the JSON carried.
                            discovered.IP = ((IPEndPoint)remote).Address.ToString();
                            discovered.DevPort = ((IPEndPoint)remote).Port;
                            discovered.ProtolFlag = 1;
                            discovered.LocalIP = LocalIp;
                            discovered.LocalPort = LocalPort;
                            await func(discovered);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged per datagram so one bad reply doesn't end the loop.
                        MainForm.serilogWrapper.Error($"Receive:", ex, "DefaultError");
                    }
                }

                Thread.Sleep(10);
            }
        }

        private void BroadcastMessage()
        {
            string[] ps = searchPro.Split(':');
            if (ps.Length == 2)
            {
                IPEndPoint remoteep = new IPEndPoint(IPAddress.Broadcast, int.Parse(ps[1]));
                if (CommanMethod.IsHexadecimal(ps[0]))
                    socket.SendTo(CommanMethod.HexStrTobyte(ps[0]), remoteep);
                else
                {
                    var s = encoding.GetBytes(ps[0]);
                    socket.SendTo(s, remoteep);
                }
                MainForm.serilogWrapper.Debug($"send broadcast[{adapterName}] {remoteep}", "DefaultDebug");
                return;
            }
            //自定义广播
            IPEndPoint remoteEP = new IPEndPoint(IPAddress.Broadcast, REMOTE_PORT);
            var buffer = encoding.GetBytes(searchPro);
            socket.SendTo(buffer, remoteEP);
            MainForm.serilogWrapper.Debug($"send broadcast[{adapterName}] {remoteEP}", "DefaultDebug");
        }
    }
}
