/*
 * Holds the port, reply port and keyword settings, bound to the JSON keys port, local_port and
 * keyword through Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace EthernetTool.Config
{
    public class BroadcastConfig
    {
        /// <summary>
        /// 端口号
        /// </summary>
        [JsonProperty("port")]
        public int Port { get; set; }
        /// <summary>
        /// 扫描本地设备的回复端口
        /// </summary>
        [JsonProperty("local_port")]
        public int LocalPort { get; set; }
        /// <summary>
        /// 关键字
        /// </summary>
        [JsonProperty("keyword")]
        public string Keyword { get; set; }
    }
}
