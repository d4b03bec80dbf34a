/*
 * Exchanges request and reply datagrams with one device through a single static Connector.
 * InitConnector replaces any previous connector with one bound to a local endpoint and aimed at a
 * remote endpoint. The connector polls its socket in the background and raises OnReceived for each
 * datagram. SendWaitRecv subscribes a one-shot handler, sends, and completes with the first reply
 * of at least three bytes, retrying on timeout when asked. InitConnector must have run before any
 * send.
 */
using EthernetTool.Commn;
using EthernetTool.Models;
using CyroTo.Utils;
using System;
using System.Buffers;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace EthernetTool.Communication
{
    public class UdpSocketDeviceManager
    {
        /// <summary>
        /// Static, so all UdpSocketDeviceManager instances share one connector, and InitConnector
        /// on any of them replaces it for all.
        /// </summary>
        public static Connector Connector;

        #region [ Init]
        /// <summary>
        /// Connector implements Dispose explicitly, hence the cast; a null connector is skipped.
        /// </summary>
        public void CloseConnector()
        {
            ((IDisposable)Connector)?.Dispose();
        }
        public void InitConnector(IPAddress localIp, int localPort, IPAddress remoteIp, int remotePort)
        {
            CloseConnector();
            Connector = new Connector(localIp, localPort, remoteIp, remotePort);
        }

        #endregion


        #region [ API ]

        // solve the datagram length is too long or send data too fast
        private byte[] sendBuf = ArrayPool<byte>.Shared.Rent(1024);

        /// <summary>
        /// Each attempt gets its own completion source. A timeout is retried while times &lt;
        /// repeatTimes, so repeatTimes 3 gives at most three sends and 0 or 1 gives one. A zero
        /// timeout waits without limit, and any other failure is rethrown at once.
        /// </summary>
        public async Task<byte[]> SendWaitRecv(byte[] buf, TimeSpan timeout, uint repeatTimes = 0)
        {
            int times = 0;

            byte[] result;
            while (true)
            {
                times++;
                try
                {
                    var waitTCS = new TaskCompletionSource<byte[]>(); // target port must be the same as the send  
                    if (!timeout.Equals(TimeSpan.Zero))
                    {
                        var cancellationTokenSource = new CancellationTokenSource(timeout);
                        var cancellationToken = cancellationTokenSource.Token;
                        // Timeout makes the awaited task throw TaskCanceledException;
                        // TrySetCanceled does nothing if a reply was already set.
                        cancellationToken.Register(tcs => ((TaskCompletionSource<byte[]>)tcs).TrySetCanceled(), waitTCS);
                        // Frees the timer once the wait ends, by reply or by timeout.
                        waitTCS.Task.ContinueWith(t => cancellationTokenSource.Dispose());
                    }
                    // SendCore subscribes before it sends, so a fast reply can't slip past the
                    // handler.
                    SendCore(buf, waitTCS);
                    result = await waitTCS.Task.ConfigureAwait(false);
                    break;
                }
                catch (TaskCanceledException ex)
                {
                    MainForm.serilogWrapper.Error($"{nameof(SendWaitRecv)}  {$"timeout {times}/{repeatTimes}!"} [{ByteArrayUtil.ToHexString(buf, 0, buf.Length)}]",
                                 ex, "DefaultError");
                    if (repeatTimes > 0 && times < repeatTimes)
                        continue;

                    throw ex;
                }
                catch (Exception ex)
                {                   
                    MainForm.serilogWrapper.Error($"{nameof(SendWaitRecv)}  failed! {ByteArrayUtil.ToHexString(buf, 0, buf.Length)}",
                          ex, "DefaultError");
                    throw ex;
                }
            }

            return result;
        }

        private Task SendCore(byte[] buf, TaskCompletionSource<byte[]> waitTCS = null)
        {
            if (waitTCS != null)
            {
                // Any datagram from any sender counts as the reply: those under three bytes are
                // ignored, the first longer one wins, and later ones fail TrySetResult silently.
                Connector.UdpRecvEventHandler onReceived = (sender, e) =>
                {
                    if (e.Recv.Length < 3)
                        return;

                    waitTCS.TrySetResult(e.Recv.AsSpan().ToArray());
                    MainForm.serilogWrapper.Verbose($"UDP:Recv [{DataTypeConversion.ByteToHexStr(e.Recv)}]", "DefaultVerbose");
                };
                Connector.OnReceived += onReceived;
                // Unsubscribes once the wait completes either way, so handlers don't pile up
                // across calls.
                waitTCS.Task.ContinueWith(t =>
                {
                    Connector.OnReceived -= onReceived;
                });
            }
            MainForm.serilogWrapper.Verbose($"UDP:SendCore [{DataTypeConversion.ByteToHexStr(buf)}]", "DefaultVerbose");
            Connector.Send(buf, 0, buf.Length);
            return Task.CompletedTask;
        }
        public void SendCmd(byte[] buf)
        {
        }
        #endregion

    }

    public class Connector : IDisposable
    {

        private readonly IPAddress ip;
        private readonly int remoteport;
        private CancellationTokenSource cts;
        private Task recvTask;
        private Socket socket;
        public IPAddress BindIP;
        #region Event

        public delegate void UdpRecvEventHandler(object sender, UdpRecvEventArgs e);
        public event UdpRecvEventHandler OnReceived;

        #endregion

        /// <summary>
        /// Binds at once and starts polling, which runs until Dispose cancels cts.
        /// </summary>
        internal Connector(IPAddress bindIP, int bindPort, IPAddress ip, int RemotePort)
        {
            this.ip = ip ?? throw new ArgumentNullException(nameof(ip));
            this.remoteport = RemotePort;
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            this.socket.Bind(new IPEndPoint(bindIP, bindPort));

            this.BindIP = bindIP;
            this.cts = new CancellationTokenSource();
            recvTask = RecvLoop();
        }

        private async Task RecvLoop()
        {
            EndPoint ipep = new IPEndPoint(IPAddress.Any, 0);

            // Polls Available instead of blocking so a cancel from Dispose ends the loop after the
            // next delay.
            while (!cts.Token.IsCancellationRequested)
            {
                if (socket.Available > 0)
                {
                    // Rent may return a larger array, so only len bytes are used; ipep is
                    // overwritten with each sender.
                    var buf = ArrayPool<byte>.Shared.Rent(socket.Available);
                    var len = socket.ReceiveFrom(buf, ref ipep);

                    try
                    {
                        MainForm.serilogWrapper.Information("RX:" + ByteArrayUtil.ToHexString(buf, 0, len),
                        "DefaultInformation");
                        // Handlers get a fresh copy because the rented buffer goes back to the
                        // pool in finally; a handler exception is logged and the loop carries on.
                        OnReceived?.Invoke(this, new UdpRecvEventArgs(ipep, buf.AsSpan().Slice(0, len).ToArray()));
                    }
                    catch (Exception ex)
                    {
                        MainForm.serilogWrapper.Error($" RecvLoop() Failed:", ex, "DefaultError");
                    }
                    finally
                    {
                        ArrayPool<byte>.Shared.Return(buf, true);
                    }
                }

               await Task.Delay(1);
            }
        }

        public void Send(byte[] send, int bufIndex, int bufLength)
        {
            if (ip.Equals(IPAddress.Broadcast))
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

            socket.SendTo(send, bufIndex, bufLength, SocketFlags.None, new IPEndPoint(ip, remoteport));
            MainForm.serilogWrapper.Information("TX:" + ByteArrayUtil.ToHexString(send, 0, send.Length),
                "DefaultInformation");
        }

        /// <summary>
        /// Same send as Send but never enables broadcast.
        /// </summary>
        public void sendcmd(byte[] send)
        {
            socket.SendTo(send, 0, send.Length, SocketFlags.None, new IPEndPoint(ip, remoteport));
            MainForm.serilogWrapper.Information("TX:" + ByteArrayUtil.ToHexString(send, 0, send.Length),
                "DefaultInformation");
        }


        #region IDisposable Support

        private bool disposedValue = false; // 要检测冗余调用

        /// <summary>
        /// Each step has its own try so one failure doesn't skip the rest; disposedValue turns
        /// later calls into no-ops, and cancelling cts ends RecvLoop.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {

                if (disposing)
                {
                    try
                    {
                       cts.Cancel();
                    }
                    catch { }
                   
                    try
                    {
                        this.cts.Dispose();
                    }
                    catch
                    { }

                    try
                    {
                        this.socket.Close();
                    }
                    catch { }

                }


                disposedValue = true;
            }

        }
        void IDisposable.Dispose()
        {

            Dispose(true);
        }

        #endregion
    }
}
