/*
 * Declares socket access: registering a discovered device and sending a buffer slice, then
 * awaiting reply bytes.
 */
using System;
using System.Threading.Tasks;
using CyroTo.Models;

namespace CyroTo.Abstractions
{
    public interface ISocketDeviceManager
    {
        Task<byte[]> SendWaitRecv(byte[] buf, int bufIndex, int bufLength, string devId, TimeSpan timeout);

        void AddNewConnector(DiscoveredDevice device);
    }
}
