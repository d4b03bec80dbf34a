using Newtonsoft.Json;

namespace EthernetTool.Models
{
    /// <summary>
    /// A device reply. Unlike QueryACKCmd, CMD here is a plain string. Err is 0 when the reply
    /// carries no ERR field.
    /// </summary>
    public class ACKCmd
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
        public string ACKMsg { get; set; }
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
        public string Cmd { get; set; }
        /// <summary>
        /// MAC
        /// </summary>
        [JsonProperty("MAC")]
        public string Mac { get; set; }
    }

    /// <summary>
    /// Describes one firmware image. Int fields are 0 when absent from the JSON.
    /// </summary>
    public class BinJson
    {
        private int len;
        private int crc;
        private int offset;
        private string flag;
        private int spareoffset;
        private int backup;
        private string image_Addr;
        private int firmware_type;
        /// <summary>
        /// 文件长度
        /// </summary>
        [JsonProperty("len")]
        public int Len { get => len; set => len = value; }
        /// <summary>
        /// 和校验
        /// </summary>
        [JsonProperty("crc")]
        public int Crc { get => crc; set => crc = value; }
        /// <summary>
        /// 偏移值
        /// </summary>
        [JsonProperty("offset")]
        public int Offset { get => offset; set => offset = value; }
        /// <summary>
        /// 是否是备份的
        /// </summary>
        [JsonProperty("flag")]
        public string Flag {
            // Null or empty both come back as "", so callers need no null check and serialization
            // writes "" rather than null.
            get {
                if (string.IsNullOrEmpty(flag))
                {
                    return "";
                }
                return flag;
            }
            set => flag = value; 
        }
        /// <summary>
        /// 备份偏移值
        /// </summary>
        [JsonProperty("spareoffset")]
        public int Spareoffset { get => spareoffset; set => spareoffset = value; }
        [JsonProperty("backup")]
        public int Backup { get => backup; set => backup = value; }
        /// <summary>
        /// 镜像地址
        /// </summary>
        [JsonProperty("image_Addr")]
        public string Image_Addr {
            // Same null-to-empty rule as Flag.
            get {
                if (string.IsNullOrEmpty(image_Addr))
                {
                    return "";
                }
                return image_Addr;
            }
            set => image_Addr = value; 
        }
        /// <summary>
        /// 类型码   0--驱动器0位置 1--跑马灯 2--守护工程
        /// </summary>
        [JsonProperty("firmware_type")]
        public int Firmware_Type { get => firmware_type; set => firmware_type = value; }
    }

    /// <summary>
    /// 公用json
    /// </summary>
    public class CommonCmd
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
        public string Msg { get; set; }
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
        public string Cmd { get; set; }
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
}
