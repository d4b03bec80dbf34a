/*
 * A JSON payload with cmd, type, appTag and time_s. It is built either in one call through the
 * four-argument constructor or property by property.
 */
using System;
using Newtonsoft.Json;

namespace CyroTo.Models.APIResult
{
    public class MqttA_TResult
    {
        /// <summary>
        /// Lets Json.NET create an empty instance and then set each property.
        /// </summary>
        public MqttA_TResult()
        {
        }

        public MqttA_TResult(
            int cmd,
            int type,
            string appTag,
            int time_s)
        {
            Cmd = cmd;
            Type = type;
            AppTag = appTag;
            Time_s = time_s;
        }

        [JsonProperty("cmd")]
        public int Cmd { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }

        [JsonProperty("appTag")]
        public string AppTag { get; set; }

        [JsonProperty("time_s")]
        public int Time_s { get; set; }
    }
}
