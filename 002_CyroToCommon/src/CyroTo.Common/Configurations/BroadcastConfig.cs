/*
 * Holds three settings that Json.NET reads from the JSON keys port, local_port and keyword.
 */
using Newtonsoft.Json;

namespace CyroTo.Configurations
{
    public class BroadcastConfig
    {
        [JsonProperty("port")]
        public int Port { get; set; }

        [JsonProperty("local_port")]
        public int LocalPort { get; set; }

        [JsonProperty("keyword")]
        public string Keyword { get; set; }
    }
}
