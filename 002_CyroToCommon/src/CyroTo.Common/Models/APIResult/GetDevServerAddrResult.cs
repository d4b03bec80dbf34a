/*
 * A JSON reply that pairs one url string with an array of deviceNos strings.
 */
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class GetDevServerAddrResult
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("deviceNos")]
        public string[] DeviceNos { get; set; }
    }
}
