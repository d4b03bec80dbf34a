/*
 * Keeps a table of UI texts in a static list that every instance shares, each entry being a key
 * with a Chinese and an English string. langInit has to run before any lookup. When
 * ./language/lang.txt exists, langInit parses that file; otherwise it loads the built-in defaults
 * and writes them to that path so later starts read the file instead. AllLangFun then finds an
 * entry by key and returns its Chinese or English text according to MainForm.zhFlag, or an empty
 * string for an unknown key. Texts pass through TextUtil on write and on read so each entry stays
 * on one line of the file.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using CyroTo.Utils;

namespace EthernetTool.Language
{
    /// <summary>
    /// Instances hold no lookup data of their own: all of them read and append to the static
    /// languageMaps. A second langInit call therefore adds a second copy of every entry, and
    /// lookups keep returning the first one.
    /// </summary>
    public class LanguageManager
    {
        /// <summary>
        /// 语言键对数据
        /// </summary>
        public static List<languageMap> languageMaps = new List<languageMap>();
        /// <summary>
        /// 文件流
        /// </summary>
        FileStream Fs;
        /// <summary>
        /// 多语言初始化
        /// </summary>
        public void langInit()
        {
            //判断文件存不存在
            string filepath = "./language" + "/" + "lang.txt";
            // The path is relative, so it resolves against the process working directory, which
            // need not be the executable's folder.
            if (File.Exists(filepath))
            {
                // An existing file replaces the built-in defaults entirely and nothing is merged,
                // so a key missing from the file makes AllLangFun return an empty string.
                ReadLang(filepath);
            }
            else
            {
                // The list must be filled before LangFlieCreate runs, since that method writes out
                // whatever languageMaps holds at that moment.
                AddDefaultLang();
                LangFlieCreate();
            }
        }
        /// <summary>
        /// 读取语言文本内容
        /// </summary>
        /// <param name="filepath"></param>
        private void ReadLang(string filepath)
        {
            // Reads with Encoding.Default, the same encoding LangFlieCreate writes with, so a file
            // written and read on one machine decodes as it was written.
            StreamReader sr = new StreamReader(filepath, Encoding.Default);
            while (!sr.EndOfStream)
            {
                // The line is passed through TextUtil.ReplaceEscapes, the counterpart of the
                // ReplaceToEscapes call used when writing, before it is split on '|'.
                string strline = TextUtil.ReplaceEscapes(sr.ReadLine().Replace("\r\n", ""));
                string[] strSplit = strline.Split('|');
                // Only lines with exactly three parts become entries; blank lines, or a text
                // containing an extra '|', are skipped without notice. For example,
                // lang_btnSet|设置|Save yields key lang_btnSet, Chinese 设置 and English Save, while
                // lang_btnSet|设置 is dropped.
                if (strSplit.Length == 3)
                {
                    // Entries are appended in file order, which decides which one wins when a key
                    // appears twice.
                    languageMaps.Add(new languageMap(strSplit[0], strSplit[1], strSplit[2]));
                }
            }
            // Closes the reader together with the file handle it opened.
            sr.Close();
        }
        /// <summary>
        /// 添加默认语言项内容
        /// </summary>
        private void AddDefaultLang()
        {
            #region 菜单相关项
            // Defaults are in key, Chinese, English order, the same order LangFlieCreate writes
            // and ReadLang splits.
            languageMaps.Add(new languageMap("lang_tostripMenu", "设备", "Device"));
            languageMaps.Add(new languageMap("lang_userpwd", "用户名和密码设置", "User config"));
            languageMaps.Add(new languageMap("lang_tolStripMClsIP", "清除临时IP", "Clear temporary IP"));
            languageMaps.Add(new languageMap("lang_toStripMChoicNet", "选择网卡", "Select network card"));
            languageMaps.Add(new languageMap("lang_toStripMExit", "退出", "Exit"));
            // This entry has its column texts crossed: in Chinese mode it returns "English" and in
            // English mode "中文", so the item names the language that is not active.
            languageMaps.Add(new languageMap("lang_ToolStripMenuItem", "English", "中文"));
            languageMaps.Add(new languageMap("lang_zh", "中文", "Chinese"));
            languageMaps.Add(new languageMap("lang_en", "英文", "English"));
            #endregion

            #region 基础控件
            languageMaps.Add(new languageMap("lang_dgv_devicesip", "设备IP", "DeviceIP"));
            languageMaps.Add(new languageMap("lang_dgv_devicesname", "设备名称", "DeviceName"));
            languageMaps.Add(new languageMap("lang_dgv_devicesmac", "MAC地址", "MAC"));
            languageMaps.Add(new languageMap("lang_dgv_devicesversion", "版本", "Ver"));
            languageMaps.Add(new languageMap("lang_dgv_webpage", "网页", "Web"));
            languageMaps.Add(new languageMap("lang_btn_search", "搜索", "Search"));
            #endregion

            #region 提示
            languageMaps.Add(new languageMap("lang_msg_clearIp", "临时IP全部清除！", "All temporary IPs are cleared!"));
            languageMaps.Add(new languageMap("lang_msg_selectNetcardPos", "请在设备菜单中选择网卡", "Please select a network card in the Device Menu"));
            languageMaps.Add(new languageMap("lang_msg_addTempIP", "需要添加跨网段的临时IP，否则设备内置网页无法打开！", "You need to add temporary IP across network segments, otherwise the built-in webpage of the device cannot be opened!"));

            // Keys may contain Chinese characters; lookup compares them exactly, so callers must
            // pass the same characters.
            languageMaps.Add(new languageMap("lang_重启ToolStripMenuItem", "重启", "Reboot"));
            languageMaps.Add(new languageMap("lang_外置网页配置ToolStripMenuItem", "外置网页配置", "External web config"));
            languageMaps.Add(new languageMap("lang_恢复出厂ToolStripMenuItem", "恢复出厂", "Restore Factory"));
            #endregion

            #region 功能选择框文字
            languageMaps.Add(new languageMap("lang_commFwUP", "固件升级", "FwUP"));
            languageMaps.Add(new languageMap("lang_commWebUP", "网页升级", "Web Upgrade"));
            languageMaps.Add(new languageMap("lang_commParamUP", "参数升级", "Parameter Upgrade"));

            languageMaps.Add(new languageMap("lang_grpBasicSet", "基础设置", "Basic Set"));
            languageMaps.Add(new languageMap("lang_lblIPType", "IP地址类型:", "IP Type:"));
            languageMaps.Add(new languageMap("lang_cmbIpType0", "静态IP", "static IP"));
            languageMaps.Add(new languageMap("lang_cmbIpType1", "DHCP/动态IP", "DHCP/Auto IP"));
            languageMaps.Add(new languageMap("lang_lblStaticIP", "模块静态IP", "ModuleStaticIP:"));
            languageMaps.Add(new languageMap("lang_lblMask", "子网掩码", "SubnetMask:"));
            languageMaps.Add(new languageMap("lang_lblGateWay", "网关", "Gateway:"));
            languageMaps.Add(new languageMap("lang_btnSet", "设置", "Save"));
            // This key ends with a space, so AllLangFun finds it only when the caller passes the
            // key with that trailing space.
            languageMaps.Add(new languageMap("lang_Hint_CheckErr ", " 校验错误：。", " Check Error:"));
            #endregion

            #region 功能选择窗口响应消息
            languageMaps.Add(new languageMap("lang_Hint_PswdErr", "用户名密码错误！重新修改用户名和密码？", "FenrinixName or Password Error!Change the username and password again?"));
            languageMaps.Add(new languageMap("lang_Hint_OtherErr", "其他错误。", "Other Error."));
            languageMaps.Add(new languageMap("lang_Hint_MSGInvalid", "MSG无效。", "MSG is invalid."));
            languageMaps.Add(new languageMap("lang_Hint_TYPEInvalid", "TYPE无效。", "TYPE is invalid."));
            languageMaps.Add(new languageMap("lang_Hint_CMDInvalid", "CMD无效。", "CMD is invalid."));
            languageMaps.Add(new languageMap("lang_Hint_ParamErr", "参数异常。", "Parameter error."));
            languageMaps.Add(new languageMap("lang_Hint_Reboot", "新添加临时IP，设备需要进行重启.", "Newly added temporary IP, the device needs to be restarted."));
            languageMaps.Add(new languageMap("lang_Hint_GateWay", "网关IP不符合格式", "Gateway IP does not match format！"));
            languageMaps.Add(new languageMap("lang_Hint_SubnetMask", "子网掩码IP不符合格式", "Subnet Mask IP does not match format！"));
            languageMaps.Add(new languageMap("lang_Hint_StaticIP", "静态IP不符合格式", "Static IP does not match format！"));
            languageMaps.Add(new languageMap("lang_Hint_Null_GateWay", "网关IP不能为空！", "Gateway IP can't be null!"));
            languageMaps.Add(new languageMap("lang_Hint_Null_SubnetMask", "子网掩码IP不能为空！", "Subnet Mask IP can't be null!"));
            languageMaps.Add(new languageMap("lang_Hint_Null_StaticIP", "静态IP不能为空！", "Static IP can't be null!"));
            languageMaps.Add(new languageMap("lang_Hint_LocalIPMiss", "正在使用的本机IP查询不到，请重新搜索设备！", "Native IP queries are not available, please re-search the device"));
            #endregion

            #region 登陆框相关
            languageMaps.Add(new languageMap("lang_frmLogin", "请输入用户名和密码", "Please enter username and password"));
            languageMaps.Add(new languageMap("lang_label1", "用户名:", "UserName:"));
            languageMaps.Add(new languageMap("lang_label2", "密码:", "PWD:"));
            languageMaps.Add(new languageMap("lang_btnLogin", "确定", "OK"));
            languageMaps.Add(new languageMap("lang_btnCancle", "取消", "Cancle"));
            #endregion

            #region 升级窗口目标选择相关
            languageMaps.Add(new languageMap("lang_gpGoalChoice", "目标选择", "Target selection"));
            languageMaps.Add(new languageMap("lang_lblDesIPAddr", "目标IP地址:", "Des IP addr:"));
            languageMaps.Add(new languageMap("lang_lblDesMACAddr", "目标MAC地址:", "Des MAC addr:"));
            languageMaps.Add(new languageMap("lang_lblLocalIPAddr", "本地IP地址:", "Local IP addr:"));
            #endregion

            #region 升级窗口文件选择相关
            languageMaps.Add(new languageMap("lang_grpFwChoice", "文件选择", "File selection"));
            languageMaps.Add(new languageMap("lang_btnFwUp", "升级", "Upgrade"));
            languageMaps.Add(new languageMap("lang_btnExit", "退出", "Exit"));
            #endregion

            #region 升级窗口提示信息
            languageMaps.Add(new languageMap("lang_msg_nullIPorMAC", "IP或Mac值为空!", "The IP or Mac value  is empty!"));
            languageMaps.Add(new languageMap("lang_msg_selectFolder", "请选择文件夹地址！", "Please select a folder address!"));
            languageMaps.Add(new languageMap("lang_msg_selectBin", "请选择固件升级bin文件地址!", "Please select the fwUp bin file address!"));
            languageMaps.Add(new languageMap("lang_msg_IPnoNET", "目标IP地址和本地IP地址不是同网段，请重新选择!", "The target IP address and the local IP address are not on the same network segment, please choose again!"));
            
            languageMaps.Add(new languageMap("lang_msg_searchUpDe", "搜索可升级设备...", "Search for upgradeable devices ..."));
            languageMaps.Add(new languageMap("lang_msg_UpFail", "升级失败!", "FwUp failed!"));
            languageMaps.Add(new languageMap("lang_msg_UpEnd", "升级完成！", "The fwUpis complete!"));
            languageMaps.Add(new languageMap("lang_msg_Uping", "升级中...", "FwUp ..."));
            languageMaps.Add(new languageMap("lang_msg_SendUpRequest", "已搜索到设备，发送升级请求...", "Device has been searched, send upgrade request ..."));
            languageMaps.Add(new languageMap("lang_msg_UpSuccess", "升级成功，请关闭此页面，重启设备!", "Upgrade succeeded, please close this page and restart the device!"));
            languageMaps.Add(new languageMap("lang_msg_UpTimeout", "升级超时!", "FwUp timed out!"));
            
            languageMaps.Add(new languageMap("lang_msg_FolderNotExist", "选择文件夹路径不存在！", "The selected folder path does not exist!"));
            languageMaps.Add(new languageMap("lang_msg_UpFileNotExist", "固升级路径文件不存在！", "FwUp path file does not exist!"));
            languageMaps.Add(new languageMap("lang_msg_SelectFolder", "请选择文件夹", "Please select a folder"));
            #endregion

            #region 固件升级
            languageMaps.Add(new languageMap("lang_msg_binCompiling", "正在编译bin文件...", "Compiling bin file!"));
            languageMaps.Add(new languageMap("lang_msg_binFailed", "编译bin文件失败！", "Failed to compile bin file!"));
            #endregion

            #region 上下两个升级页面的client类型信息
            // Texts with {0} are format strings; AllLangFun returns them unformatted, so the
            // caller fills the placeholder.
            languageMaps.Add(new languageMap("lang_msg_selectUserFile", "请选择文件夹{0}！", "Please select the folder {0}!"));
            languageMaps.Add(new languageMap("lang_msg_NotContainsUserFile", "所选文件夹下不包含网页文件夹{0}，请重新选择！", "The selected folder does not contain the web page folder {0}, please select again!"));
            languageMaps.Add(new languageMap("lang_msg_DeleteOtherFile", "所选文件夹下除网页文件夹{0}外还有其他文件夹，请删除！", "In addition to the web page folder {0}, there are other folders under the selected folder, please delete!"));
            languageMaps.Add(new languageMap("lang_msg_WEB_SIZE_LIMIT", "网页升级文件大小超出限制！","WebPage upgrade file size exceeds the limit!"));
            languageMaps.Add(new languageMap("lang_msg_PARAM_SIZE_LIMIT", "参数升级文件大小超出限制!","Parameter upgrade file size exceeds the limit!"));
            #endregion

            #region 选择网卡
            languageMaps.Add(new languageMap("lang_frmNetCard", "请选择当前正在使用的网卡", "Please select the currently used network card"));
            languageMaps.Add(new languageMap("lang_lblNetCardSelect", "选择网卡:", "Select NetCard:"));
            #endregion

            #region 提示
            // The English text contains a carriage return. StreamReader.ReadLine treats \r as a
            // line end, which is why the written form must be escaped for this entry to read back
            // as one three-part line.
            languageMaps.Add(new languageMap("lang_Upgrade_Hint", "注意：请确保已关闭防火墙和杀毒软件，再进行升级！", "Notes: Please disable firewall and antivirus software\rbefore upgrade firmware!"));
            #endregion

            #region webBrowser等待窗口
            languageMaps.Add(new languageMap("lang_webWaitingCaption", "请等待...", "Please wait..."));
            languageMaps.Add(new languageMap("lang_webWaitingOpening", "网页正在打开...", "Webpage is opening ..."));
            #endregion

            #region 网页刷新状态文字
            languageMaps.Add(new languageMap("lang_webWaitingExcuting", "执行进度", "Execution progress"));
            #endregion

            #region 端口占用提示
            languageMaps.Add(new languageMap("lang_PortOccupied", "地址已经被使用！", "Address Already In Use"));
            #endregion

            #region 启动浏览器和网页升级
            languageMaps.Add(new languageMap("lang_MsgInfo", "提示", "Prompt"));
            languageMaps.Add(new languageMap("lang_MsgNoSu", "系统不支持prompt形式的提示框", "The system does not support prompt box"));
            #endregion

            #region 网页升级
            languageMaps.Add(new languageMap("lang_Refreshing", "正在刷写固件。。。", "Flashing firmware..."));
            languageMaps.Add(new languageMap("lang_Refreshed", "固件刷写完成", "Firmware flashing completed"));
            #endregion

            #region 无法访问此页面的回调次页面上解析的文本
            languageMaps.Add(new languageMap("lang_WebPageErr", "无法访问此网站", "Unable to access this website"));
            #endregion
        }
        /// <summary>
        /// Writes every entry currently in languageMaps to ./language/lang.txt, one line each,
        /// creating the folder first when needed.
        /// </summary>
        private void LangFlieCreate()
        {
            string path = "./language";
            // The folder is created only when missing; the FileStream below would throw if it did
            // not exist.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string filePath = path + "/" + "lang.txt";
            // FileMode.Create makes a new file or truncates an existing one, so after a full write
            // the file holds just the current list.
            Fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, 100, FileOptions.Asynchronous);
            StreamWriter sw = new StreamWriter(Fs, Encoding.Default);
            // Fields are joined with '|' in the same order ReadLang splits them, so one written
            // line becomes one entry again.
            for (int i = 0; i < languageMaps.Count; i++)
            {
                //换行等控制字符写成转义，按行读回时不被拆开
                sw.WriteLine(TextUtil.ReplaceToEscapes(languageMaps[i].LanguageName + "|" + languageMaps[i].ZhName + "|" + languageMaps[i].EnName));
            }
            // Flush pushes buffered text into the FileStream before closing. Closing the
            // StreamWriter also closes Fs, so the later Fs.Close has nothing left to release.
            sw.Flush();
            sw.Close();
            Fs.Close();
        }

        /// <summary>
        /// 全语言动态选择
        /// </summary>
        /// <param name="str">语言键</param>
        /// <returns></returns>
        public string AllLangFun(string str)
        {
            // Starts as an empty string, which is what callers get for an unknown key instead of
            // null.
            string returnStr = "";
            // Linear, case-sensitive search by key; with duplicates the earliest added entry is
            // used.
            languageMap map = languageMaps.Find(tx => tx.LanguageName == str);
            if (map != null)
            {
                // zhFlag true selects the Chinese column and false the English one; for example,
                // AllLangFun("lang_btnSet") gives 设置 or Save.
                if (MainForm.zhFlag == false)
                {
                    returnStr = map.EnName;
                }
                else
                {
                    returnStr = map.ZhName;
                }
            }
            return returnStr;
        }
    }
    /// <summary>
    /// Plain holder of one table row: the key and its Chinese and English texts, set in the
    /// constructor but also writable through public setters.
    /// </summary>
    public class languageMap
    {
        public string LanguageName { get; set; }
        public string ZhName { get; set; }
        public string EnName { get; set; }
        public languageMap(string languageName, string zhName, string enName)
        {
            LanguageName = languageName;
            ZhName = zhName;
            EnName = enName;
        }
    }
}
