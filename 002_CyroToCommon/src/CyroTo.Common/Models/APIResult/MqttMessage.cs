/*
 * An MQTT JSON message with an f string, a c payload held as an unparsed JSON object or array, an
 * e number and an i string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTo.Models.APIResult
{
    public class MqttMessage
    {
        [JsonProperty("f")]
        public string F { get; set; }

        [JsonProperty("c")]
        public JContainer C { get; set; }

        [JsonProperty("e")]
        public long E { get; set; }

        [JsonProperty("i")]
        public string I { get; set; }
    }
}
