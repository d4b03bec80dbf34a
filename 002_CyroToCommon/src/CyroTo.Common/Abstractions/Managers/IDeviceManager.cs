/*
 * Declares the device-level contract: loading and adding devices, finding devices through a
 * cancellable search, and sending AT commands either over a socket or through the cloud. It also
 * covers MQTT registration, subscribing and publishing, each addressed by device id, MqttFunc and
 * MqttDirection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CyroTo.Models;
using CyroTo.Models.APIResult;

namespace CyroTo.Abstractions
{
    public interface IDeviceManager
    {
        Task<GetDevsResult> LoadDev();

        /// <summary>
        /// Each found DiscoveredDevice is passed to the async callback, and the token stops the
        /// search.
        /// </summary>
        Task StartSearch(CancellationToken token, Func<DiscoveredDevice, Task> func);

        Task<bool> AddDevice(string token,
            long projectId,
            long? templateId,
            string mac,
            string sn,
            long groupId,
            string name,
            bool funcCloud);

        Task<string> SendSocketATCmd(string devId, string cmd, TimeSpan timeout, Encoding encoding = null);
        /// <summary>
        /// Sends raw bytes and returns raw bytes; the string overloads take an encoding that
        /// defaults to null.
        /// </summary>
        Task<byte[]> SendSocketATCmd(string devId, ReadOnlyMemory<byte> raw, TimeSpan timeout);
        Task<string> SendCloudA_ATCmd(string devId, string cmd, TimeSpan timeout, Encoding encoding = null);
        Task<IDictionary<string, string>> SendCloudA_ATCmds(string devId, TimeSpan timeout, Encoding encoding = null, params string[] cmds);

        Task RegisterDevices(string[] deviceIds);
        /// <summary>
        /// Unlike IMqttManager.SubscribeTopic, this is synchronous and its callback is required.
        /// </summary>
        void SubscribeTopic(string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, Action<byte[]> func);
        void UnSubscribeTopic(string devId, MqttFunc mqttFunc, MqttDirection mqttDirection);
        Task<int> Publish(byte[] message, string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, string appTag = null);
    }
}
