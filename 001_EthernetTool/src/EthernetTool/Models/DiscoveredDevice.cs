/*
 * Describes one device found on the network, filled from a JSON reply whose upper-case keys such
 * as VER, IP and MAC map onto properties through JsonProperty. Every string property returns an
 * empty string instead of null or empty, so a reply that lacks a key still gives callers a usable
 * string. DevPort, ProtolFlag, LocalIP and LocalPort carry no JsonProperty attribute, so
 * Newtonsoft would use their property names as keys. Otherwise they keep 0 or "" until code sets
 * them.
 */
using Newtonsoft.Json;

namespace EthernetTool.Models
{
    /// <summary>
    /// 设备信息模型
    /// </summary>
    public class DiscoveredDevice
    {
        /// <summary>
        /// Backing fields keep the raw value, null included; only the getters turn null or empty
        /// into "", and setters store whatever they are given.
        /// </summary>
        private string ver;
        private string searchmessage;
        /// <summary>
        /// Err is an int, so a reply without ERR leaves it at 0.
        /// </summary>
        private int err;
        private string sn;
        private string devicemodel;
        private string ip;
        private string mac;
        private string devname;
        private string bootversion;
        private string userversion;
        private string hardversion;
        private string ethversion;
        private string user_para_addr;
        private string user_web_addr;
        private string flag;
        /// <summary>
        /// The next four fields back properties without JsonProperty attributes; a reply only sets
        /// them if it uses the property names as keys.
        /// </summary>
        private int devPort;
        private int protolFlag;
        private string localIP;
        private int localPort;

        /// <summary>
        /// 版本
        /// VER
        /// </summary>
        [JsonProperty("VER")]
        public string Ver { get {
                // A reply without VER leaves ver null, and an explicit "VER":"" stores an empty
                // string; both cases read back as "" here.
                if (string.IsNullOrEmpty(ver))
                {
                    return "";
                }
                return ver;
            } set => ver = value; }
        /// <summary>
        /// 搜索信息
        /// MSG
        /// </summary>
        [JsonProperty("MSG")]
        public string SearchMessage { get {
                if (string.IsNullOrEmpty(searchmessage))
                {
                    return "";
                }
                return searchmessage;
            } set => searchmessage = value; }
        /// <summary>
        /// 错误类型，127类型表示不匹配
        /// ERR
        /// </summary>
        [JsonProperty("ERR")]
        public int Err { get => err; set => err = value; }
        /// <summary>
        /// 序列号
        /// SN
        /// </summary>
        [JsonProperty("SN")]
        public string SN {
            get {
                // Serializing reads this getter, so a device without SN is written with "SN":""
                // rather than null.
                if (string.IsNullOrEmpty(sn))
                {
                    return "";
                }
                return sn;
            }
            set => sn = value; }
        /// <summary>
        /// 设备型号
        /// MDL
        /// </summary>
        [JsonProperty("MDL")]
        public string DeviceModel { get {
                if (string.IsNullOrEmpty(devicemodel))
                {
                    return "";
                }
                return devicemodel;
            } set => devicemodel = value; }
        /// <summary>
        /// IP地址
        /// IP
        /// </summary>
        [JsonProperty("IP")]
        public string IP { get {
                // IP is "" when unset, so comparisons and string calls on it need no null guard.
                if (string.IsNullOrEmpty(ip))
                {
                    return "";
                }
                return ip;
            } set => ip = value; }
        /// <summary>
        /// MAC地址
        /// MAC
        /// </summary>
        [JsonProperty("MAC")]
        public string MAC { get {
                // MAC gets the same treatment, so two devices that both lack a MAC compare equal
                // as "" here.
                if (string.IsNullOrEmpty(mac))
                {
                    return "";
                }
                return mac;
            } set => mac = value; }
        /// <summary>
        /// 设备名
        /// DEV
        /// </summary>
        [JsonProperty("DEV")]
        public string DevName { get {
                if (string.IsNullOrEmpty(devname))
                {
                    return "";
                }
                return devname;
            } set => devname = value; }
        /// <summary>
        /// bootloader版本
        /// BVER
        /// </summary>
        [JsonProperty("BVER")]
        public string BootVersion { get {
                if (string.IsNullOrEmpty(bootversion))
                {
                    return "";
                }
                return bootversion;
            } set => bootversion = value; }
        /// <summary>
        /// 用户程序版本
        /// SVER
        /// </summary>
        [JsonProperty("SVER")]
        public string UserVersion { get {
                if (string.IsNullOrEmpty(userversion))
                {
                    return "";
                }
                return userversion;
            } set => userversion = value; }
        /// <summary>
        /// 硬件版本
        /// HVER
        /// </summary>
        [JsonProperty("HVER")]
        public string HardVersion { get {
                if (string.IsNullOrEmpty(hardversion))
                {
                    return "";
                }
                return hardversion;
            } set => hardversion = value; }
        /// <summary>
        /// 以太网偏驱动版本
        /// ETHVER
        /// </summary>
        [JsonProperty("ETHVER")]
        public string ETHVersion { get {
                if (string.IsNullOrEmpty(ethversion))
                {
                    return "";
                }
                return ethversion;
            } set => ethversion = value; }
        /// <summary>
        /// 参数文件（私有参数）地址
        /// USER_PARA_ADDR
        /// </summary>
        [JsonProperty("USER_PARA_ADDR")]
        public string User_Para_Addr { get {
                // Addresses are kept as strings exactly as the reply sends them; no numeric
                // parsing happens here.
                if (string.IsNullOrEmpty(user_para_addr))
                {
                    return "";
                }
                return user_para_addr;
            } set => user_para_addr = value; }
        /// <summary>
        /// 网页文件地址
        /// USER_WEB_ADDR
        /// </summary>
        [JsonProperty("USER_WEB_ADDR")]
        public string User_Web_Addr { get {
                if (string.IsNullOrEmpty(user_web_addr))
                {
                    return "";
                }
                return user_web_addr;
            } set => user_web_addr = value; }
        /// <summary>
        /// 唯一标识
        /// FLAG
        /// </summary>
        [JsonProperty("FLAG")]
        public string Flag { get {
                // Flag also reads as "" when unset, so an absent FLAG cannot be told apart from an
                // empty one.
                if (string.IsNullOrEmpty(flag))
                {
                    return "";
                }
                return flag;
            } set => flag = value; }
        /// <summary>
        /// 设备的UDP监听端口
        /// </summary>
        public int DevPort
        {
            // Plain int storage with no default, so an unset DevPort is 0.
            get => devPort;
            set => devPort = value;
        }
        /// <summary>
        /// 协议类型，udp or tcp
        /// </summary>
        public int ProtolFlag
        {
            // Only the integer is stored; which value means UDP or TCP is not decided in this
            // class.
            get => protolFlag;
            set => protolFlag = value;
        }
        /// <summary>
        /// 设备所在网络的本机IP
        /// </summary>
        public string LocalIP
        {
            get
            {
                // LocalIP follows the same null-to-empty rule as the JSON-backed strings.
                if (string.IsNullOrEmpty(localIP))
                {
                    return "";
                }
                return localIP;
            }
            set => localIP = value;
        }
        /// <summary>
        /// 自定义设备类型端口
        /// </summary>
        public int LocalPort
        {
            // LocalPort is a plain int like DevPort and reads 0 until set.
            get => localPort;
            set => localPort = value;
        }
    }
}
