using Newtonsoft.Json;

namespace EthernetTool.Models
{
    /// <summary>
    /// 设备搜索信息模型
    /// </summary>
    public class SearchCmd
    {
        /// <summary>
        /// 版本
        /// VER
        /// </summary>
        [JsonProperty("VER")]
        public string Ver { get; set; }
        /// <summary>
        /// 搜索信息
        /// MSG
        /// </summary>
        [JsonProperty("MSG")]
        public string SearchMsg { get; set; }
        /// <summary>
        /// 设备类型
        /// TYPE
        /// </summary>
        [JsonProperty("TYPE")]
        public string DevType { get; set; }
    }
}
