/*
 * An MQTT JSON envelope with a version number, an f string and a c payload that stays unparsed
 * JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroTo.Models.APIResult
{
    public class AppMqttMessage
    {
        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonProperty("f")]
        public string F { get; set; }

        [JsonProperty("c")]
        public JContainer C { get; set; }
    }
}
