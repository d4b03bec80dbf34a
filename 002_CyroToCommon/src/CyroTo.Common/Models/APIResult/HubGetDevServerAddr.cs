/*
 * Lists server address kinds to query: Udp, Websocket, History, Kafka, Mqtt.
 */
namespace CyroTo.Models.APIResult
{
    public enum HubGetDevServerAddrQueryFlag
    {
        Udp = 1,
        Websocket = 2,
        History = 3,
        Kafka = 4,
        Mqtt = 5
    }

}
