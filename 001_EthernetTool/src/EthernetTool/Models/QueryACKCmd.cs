using Newtonsoft.Json;

namespace EthernetTool.Models
{
    /// <summary>
    /// A query reply. CMD must be a JSON object here, so a reply whose CMD is a plain string will
    /// not deserialize into this type.
    /// </summary>
    public class QueryACKCmd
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
        public string QueryACKMsg { get; set; }
        /// <summary>
        /// 错误类型
        /// ERR
        /// </summary>
        [JsonProperty("ERR")]
        public int Err { get; set; }
        /// <summary>
        /// 参数类型
        /// TYPE
        /// </summary>
        [JsonProperty("TYPE")]
        public string ParamType { get; set; }
        /// <summary>
        /// 命令
        /// CMD
        /// </summary>
        [JsonProperty("CMD")]
        public CMD Cmd { get; set; }
        /// <summary>
        /// MAC
        /// </summary>
        [JsonProperty("MAC")]
        public string Mac { get; set; }
    }
    /// <summary>
    /// CMD属性
    /// </summary>
    public class CMD
    {
        /// <summary>
        /// This TYPE is the IP address type inside CMD, separate from the outer TYPE parameter
        /// type.
        /// </summary>
        [JsonProperty("TYPE")]
        public string IpType { get; set; }
        [JsonProperty("IP")]
        public string Ip { get; set; }
        [JsonProperty("SM")]
        public string SubMask { get; set; }
        [JsonProperty("GW")]
        public string GateWay { get; set; }
        [JsonProperty("DEV")]
        public string DevName { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("USER")]
        public string User { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty("PSW")]
        public string PassWord { get; set; }
    }
}
