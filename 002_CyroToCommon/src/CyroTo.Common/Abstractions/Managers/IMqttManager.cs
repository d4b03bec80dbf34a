/*
 * Declares MQTT operations: registering device ids, publishing, and subscribing or unsubscribing
 * per device, MqttFunc and MqttDirection. Each of these takes an optional appTag that defaults to
 * null, alongside the AppTag property.
 */
using System;
using System.Threading.Tasks;
using CyroTo.Models.APIResult;

namespace CyroTo.Abstractions
{
    public interface IMqttManager
    {
        string AppTag { get; }

        Task RegisterDevices(string[] deviceIds);
        Task<int> Publish(byte[] message, string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, string appTag = null);
        /// <summary>
        /// Publishes, then waits up to timeout for a reply and returns it as T; strictMatch is
        /// passed through.
        /// </summary>
        Task<T> PublishWait<T>(byte[] message, string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, TimeSpan timeout, bool strictMatch, string appTag = null);
        Task<bool> PublishWaitStatus(byte[] message, string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, TimeSpan timeout, bool strictMatch, string appTag = null);
        Task SubscribeTopic(string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, string appTag = null, Action<byte[]> recv = null);
        Task UnSubscribeTopic(string devId, MqttFunc mqttFunc, MqttDirection mqttDirection, string appTag = null);
    }
}
