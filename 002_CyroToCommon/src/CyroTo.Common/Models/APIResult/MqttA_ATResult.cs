/*
 * Two strings, c and r, read from or written to JSON.
 */
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class MqttA_ATResult
    {
        [JsonProperty("c")]
        public string C { get; set; }

        [JsonProperty("r")]
        public string R { get; set; }
    }
}
