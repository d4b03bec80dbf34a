/*
 * Data shapes of the general settings file that ConfigHelper reads and writes with Json.NET, with
 * nested sections for network card, login and size limits; properties map to JSON keys by name.
 */
namespace EthernetTool.Config
{
    public class FenrinixInternalConfig
    {
        public string Lang { get; set; }
        public FenrinixInternalNetCardConfig NetCard { get; set; }
        public FenrinixInternalLoginConfig Login { get; set; }
        public FWSizeConfig SizeLimit { get; set; }
        public string FwPath { get; set; }
        public bool IsAd { get; set; }
        public string CustomTitle { get; set; } 
        public string WebPath { get; set; }
        public string ParamPath { get; set; }
    }

    public class FenrinixInternalNetCardConfig
    {
        public string SelectedNetCardName { get; set; }
        public string DeleteTemIp { get; set; }
    }

    public class FenrinixInternalLoginConfig
    {
        public string UserName { get; set; }
        public string Pwd { get; set; }
    } 
    /// <summary>
    /// ConfigHelper writes 0xD000 and 0x4B000 here as defaults.
    /// </summary>
    public class FWSizeConfig
    {
        public int ParamMax { get; set; }
        public int WebMax { get; set; }
    }

}
