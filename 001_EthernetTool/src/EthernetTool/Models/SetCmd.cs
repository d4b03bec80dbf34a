/*
 * Shapes a settings request for Newtonsoft.Json. The outer object carries VER, MSG, TYPE, USER,
 * PSW and MAC, and its CMD key holds a nested object with CMDTYPE and the IP type, address, subnet
 * mask and gateway.
 */
using Newtonsoft.Json;

namespace EthernetTool.Models
{
    public class SetCmd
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
        public string SetMsg { get; set; }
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
        public CMDset CmdSet { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        [JsonProperty("USER")]
        public string User { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty("PSW")]
        public string Pwd { get; set; }
        /// <summary>
        /// MAC
        /// </summary>
        [JsonProperty("MAC")]
        public string Mac { get; set; }
    }
    /// <summary>
    /// Serialized as the value of the outer CMD key. Its TYPE key is separate from the outer TYPE,
    /// and properties left null are written as null under Newtonsoft's default settings.
    /// </summary>
    public class CMDset
    {
        [JsonProperty("CMDTYPE")]
        public string CmdType { get; set; }
        [JsonProperty("TYPE")]
        public string IpType { get; set; }
        [JsonProperty("IP")]
        public string Ip { get; set; }
        [JsonProperty("SM")]
        public string SubMask { get; set; }
        [JsonProperty("GW")]
        public string GateWay { get; set; }
    }
}
