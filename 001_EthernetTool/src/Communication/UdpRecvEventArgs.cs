/*
 * Pairs a received byte payload with the remote endpoint it came from; both are set only in the
 * constructor.
 */
using System;
using System.Net;

namespace EthernetTool.Communication
{
    public class UdpRecvEventArgs : EventArgs
    {
        public UdpRecvEventArgs(EndPoint remote, byte[] recv)
        {
            Remote = remote;
            Recv = recv;
        }

        public EndPoint Remote { get; }

        public byte[] Recv { get; }
    }
}
