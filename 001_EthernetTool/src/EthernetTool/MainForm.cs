using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Management;
using EthernetTool.Commn;
using EthernetTool.Config;
using EthernetTool.Language;
using System.Threading;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Threading.Tasks;
using EthernetTool.Communication;
using EthernetTool.Models;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms.VisualStyles;
using System.Linq.Expressions;
using CefSharp.WinForms;
using CefSharp;
using EthernetTool.cefSharp;
using EthernetTool.cefSharp.EventArgs;
using System.Collections.Concurrent;
using CyroTo.Utils;

namespace EthernetTool
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Shared logger, created in UIinit before Chromium starts; the catch blocks in the
        /// handlers log through it, so they rely on UIinit having run.
        /// </summary>
        public static SerilogWrapper serilogWrapper;
        /// <summary>
        /// Device port for the broadcast probe; UIinit replaces the default from the broadcast
        /// config when that config is present, and btn_search_Click appends it to KeyWords in the
        /// first probe.
        /// </summary>
        public static int BroadcastPort = 1901;
        /// <summary>
        /// Adapter list refreshed by netWorkQuery and judgeBrowserip; each Description is the text
        /// of one adapter menu item and is what NetCardName is compared with.
        /// </summary>
        public static List<AdapterInfo> adapterInfos = new List<AdapterInfo>();
        public string currentNetDescription = "";
        /// <summary>
        /// Description of the chosen adapter; loaded from config in UIinit, changed from the
        /// adapter submenu or NetworkSelect, and always saved together with DeleteTmpIp.
        /// </summary>
        static string NetCardName = "";
        /// <summary>
        /// Comma-terminated list of context numbers of temporary addresses, e.g. "12,15,";
        /// splitting it gives ["12","15",""], so the removal loops stop at Length - 1 to skip the
        /// empty last element.
        /// </summary>
        static string DeleteTmpIp = "";
        /// <summary>
        /// Login name and password put into every byte frame and JSON command; UIinit replaces
        /// these defaults with the login config values when they are present.
        /// </summary>
        public static string username = "admin";
        public static string pwd = "admin";
        /// <summary>
        /// Language switch: true selects the first ad image and link in LoadAd, and its text form
        /// "True"/"False" is what lang_ToolStripMenuItem_Click saves to the config.
        /// </summary>
        public static bool zhFlag = true;
        /// <summary>
        /// Devices found by the current search, matched by MAC and IP together; the grid rows
        /// mirror this list, and a new search, a restart from the menu and a factory reset all
        /// clear both.
        /// </summary>
        public static List<DiscoveredDevice> SearchedDevices = new List<DiscoveredDevice>();
        public static ConfigHelper configHelper = new ConfigHelper();
        /// <summary>
        /// Table bound to dgv_devices; its column names must equal the grid columns'
        /// DataPropertyName values and the cell names used in every lookup, such as
        /// Cells["MacAddr"].
        /// </summary>
        DataTable dtDevice = new DataTable();
        private ChromiumWebBrowser chromeBrowser;
        /// <summary>
        /// Limited broadcast address on BroadcastPort; SendFormat uses it only in its log text.
        /// </summary>
        private IPEndPoint ipEndPointAll;//广播
        /// <summary>
        /// Any-address endpoint that udpReceived passes by ref to UdpClient.Receive, so after each
        /// receive it holds the sender's address and port.
        /// </summary>
        private IPEndPoint ipEndPointReceive;
        public UdpClient udpClient;//通讯UDP
        /// <summary>
        /// Local port from the broadcast config; btn_search_Click declares its own local of the
        /// same name, so the search uses the first free port from 5000 instead.
        /// </summary>
        int LocalPort = 1901;//本地端口
        /// <summary>
        /// Text sent as the first search probe, followed by ":" and BroadcastPort.
        /// </summary>
        string KeyWords = "FF010102";//广播发送关键字符
        public int JsonPort = 1566;
        /// <summary>
        /// Marker placed both before and after every JSON payload; replies have every occurrence
        /// removed by Replace before they are deserialized.
        /// </summary>
        private const string JSON_Flag = "FENRINIX1566";

        private BroadcastManager broadcastManager;
        private UdpSocketDeviceManager udpSocketDeviceManager;
        public bool sendFlag = true;//广播允许标志
        /// <summary>
        /// Temporary addresses added in this session, each with the device IP it was added for;
        /// judgeBrowserip removes earlier ones for the same device, and FormClosed removes all that
        /// remain.
        /// </summary>
        List<TemporaryIP> temporaryIPs = new List<TemporaryIP>();
        LanguageManager languageManager = new LanguageManager();
        /// <summary>
        /// Mirrors the browser's loading state through SetIsLoading.
        /// </summary>
        public static bool isloadingData = false;
        /// <summary>
        /// Last 67-byte parameter block read from a byte-frame device. btnSet_Click copies it as
        /// the base of the block it writes, so every field it does not set comes from the last
        /// read; CellMouseUp resets it to zeros before each read.
        /// </summary>
        private byte[] ReadParamBuf = new byte[67];
        /// <summary>
        /// Number of reloads made by ChromeBrowser_FrameLoadEnd after short pages; at 3 it resets
        /// to 0 and shows an error instead of reloading.
        /// </summary>
        int LoadNum = 0;
        /// <summary>
        /// MAC of the device whose page last loaded fully; rows added for this MAC get "√" in the
        /// WebPage column.
        /// </summary>
        string currentWebPageMac = "";
        /// <summary>
        /// Host of the last URL opened in the embedded browser; short-page reloads go back to this
        /// host.
        /// </summary>
        public static string currentWebPageHost = "";
        /// <summary>
        /// Serializes AddSearchedDevice, whose tasks can run at the same time on pool threads.
        /// </summary>
        private object LocalDevicesLocker = new object();
        /// <summary>
        /// InitializeComponent must run first because InitAdImage hooks img_ad; language data is
        /// prepared before initLanguageConfig sets zhFlag, which Load relies on when
        /// UIlanguageChange runs.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            InitAdImage();

            languageManager.langInit();
            initLanguageConfig();

            broadcastManager = new BroadcastManager();
            udpSocketDeviceManager = new UdpSocketDeviceManager();
        }
        /// <summary>
        /// The order here matters: UIinit loads NetCardName and binds the table before
        /// UIlanguageChange renames the columns, and netWorkQuery uses NetCardName to check the
        /// right adapter item.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            UIinit();

            UIlanguageChange();
            netWorkQuery();
            // Blocks on the config task; an empty custom title falls back to "EthernetTool".
            string customeTitle = configHelper.GetConfigCoreAsync().Result.CustomTitle;
            this.Text= string.Format("{0} V1.3.4", customeTitle == "" ? "EthernetTool": customeTitle);
            // The ad panel shows only when the config's IsAd flag is set.
            pl_left_ad.Visible = configHelper.GetConfigCoreAsync().Result.IsAd;

            // The icon file is optional; the form keeps its resource icon when logo.ico is
            // missing.
            string iconPath = Path.Combine(Application.StartupPath, "logo.ico");
            if (File.Exists(iconPath))
            {
                this.Icon = new Icon(iconPath);
            }

            // The embedded Lib archive is unpacked into the startup folder when Lib is missing, or
            // when it exists but lacks os.py, so an incomplete folder is filled again.
            var path = Application.StartupPath;
            if (!Directory.Exists(Path.Combine(path, "Lib")))
            {
                DataTypeConversion.DeCompressionFile(DataTypeConversion.LoadResource("Resources.Lib.rar"), path, "");
            }
            else
            {
                if (!File.Exists(Path.Combine(path, "Lib", "os.py")))
                {

                    DataTypeConversion.DeCompressionFile(DataTypeConversion.LoadResource("Resources.Lib.rar"), path, "");

                }
            }
            // Each script is written from its embedded resource only when the file is absent, so
            // an existing copy in the startup folder is kept as it is.
            if (!File.Exists(Path.Combine(Application.StartupPath, "mkromfs_web.py")))
            {
                Stream stream = DataTypeConversion.LoadResource("Resources.mkromfs_web.py");
                byte[] bytes = new byte[(int)stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, "mkromfs_web.py"), FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                    fs.Close();
                }
                stream.Close();
            }
            if (!File.Exists(Path.Combine(Application.StartupPath, "fs_gzip.py")))
            {
                Stream stream = DataTypeConversion.LoadResource("Resources.fs_gzip.py");
                byte[] bytes = new byte[(int)stream.Length];
                stream.Read(bytes, 0, (int)stream.Length);
                using (FileStream fs = new FileStream(Path.Combine(Application.StartupPath, "fs_gzip.py"), FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                    fs.Close();
                }
                stream.Close();
            }
            // Removes temporary addresses recorded by a previous run, then clears the record in
            // the config. Any failure is swallowed before DeleteTmpIp is cleared, so the same list
            // is tried again at the next start.
            try
            {
                if (!DeleteTmpIp.Equals(""))
                {
                    string[] str = DeleteTmpIp.Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        AdaptersHelper.DeleteIpAddressToInterface(uint.Parse(str[i]));
                    }
                    DeleteTmpIp = "";
                    configHelper.SaveNetCardConfigAsync(NetCardName, DeleteTmpIp);
                }
            }
            catch
            { }
        }

        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
          
        }

        /// <summary>
        /// Removes this session's temporary addresses in reverse order, clears the saved list,
        /// closes the browser and deletes the temp folder, then ends the process with
        /// Environment.Exit in both the success and the failure path.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (temporaryIPs.Count > 0)
                {
                    for (int i = temporaryIPs.Count - 1; i >= 0; i--)
                    {
                        AdaptersHelper.DeleteIpAddressToInterface(temporaryIPs[i].NTEContext);
                        temporaryIPs.RemoveAt(i);
                    }
                    configHelper.SaveNetCardConfigAsync(NetCardName, "");
                }
                if (chromeBrowser != null)
                {
                    chromeBrowser.GetBrowser().CloseBrowser(true);
                }
                var tepPath = Path.Combine(CommanMethod.EXE_BASE_PATH, "temp");
                if (Directory.Exists(tepPath))
                {
                    Directory.Delete(tepPath, true);
                }
                Environment.Exit(0);
            }
            catch
            {
                Environment.Exit(0);
            }

        }
        /// <summary>
        /// Only the text "false" in any letter case turns Chinese off; any other value, including
        /// an empty one, keeps zhFlag true. This matches the "False" that bool.ToString saves.
        /// </summary>
        private void initLanguageConfig()
        {
            if (string.Equals(configHelper.GetConfigCoreAsync().Result.Lang, "false", StringComparison.CurrentCultureIgnoreCase))
            {
                zhFlag = false;
            }
            else
            {
                zhFlag = true;
            }
            
        }

        /// <summary>
        /// Reapplies every visible text from the language manager. Column indexes 0 to 4 follow the
        /// column order in the designer: deviceIP, DeviceName, MacAddr, Version, WebPage.
        /// </summary>
        private void UIlanguageChange()
        {
            LoadAd();

            tostripMenu.Text = languageManager.AllLangFun("lang_tostripMenu");
            用户名和密码设置ToolStripMenuItem.Text = languageManager.AllLangFun("lang_userpwd");
            tolStripMClsIP.Text = languageManager.AllLangFun("lang_tolStripMClsIP");
            toStripMChoicNet.Text = languageManager.AllLangFun("lang_toStripMChoicNet");
            toStripMExit.Text = languageManager.AllLangFun("lang_toStripMExit");
            lang_ToolStripMenuItem.Text = languageManager.AllLangFun("lang_ToolStripMenuItem");

            dgv_devices.Columns[0].HeaderText = languageManager.AllLangFun("lang_dgv_devicesip");
            dgv_devices.Columns[1].HeaderText = languageManager.AllLangFun("lang_dgv_devicesname");
            dgv_devices.Columns[2].HeaderText = languageManager.AllLangFun("lang_dgv_devicesmac");
            dgv_devices.Columns[3].HeaderText = languageManager.AllLangFun("lang_dgv_devicesversion");
            dgv_devices.Columns[4].HeaderText = languageManager.AllLangFun("lang_dgv_webpage");

            btn_search.Text = languageManager.AllLangFun("lang_btn_search");

            重启ToolStripMenuItem.Text = languageManager.AllLangFun("lang_重启ToolStripMenuItem");
            外置网页配置ToolStripMenuItem.Text = languageManager.AllLangFun("lang_外置网页配置ToolStripMenuItem");
            恢复出厂ToolStripMenuItem.Text = languageManager.AllLangFun("lang_恢复出厂ToolStripMenuItem");
            升级ToolStripMenuItem.Text = languageManager.AllLangFun("lang_commFwUP");
            网页升级ToolStripMenuItem.Text= languageManager.AllLangFun("lang_commWebUP");
            参数升级ToolStripMenuItem.Text= languageManager.AllLangFun("lang_commParamUP");

            grpBasicSet.Text = languageManager.AllLangFun("lang_grpBasicSet");
            lblIPType.Text= languageManager.AllLangFun("lang_lblIPType");
            // Rebuilding the items clears the selection; setting index 0 then fires
            // cmbIpType_SelectedIndexChanged and enables the static fields, so switching language
            // resets the IP type to index 0.
            cmbIpType.Items.Clear();
            cmbIpType.Items.Add(languageManager.AllLangFun("lang_cmbIpType0"));
            cmbIpType.Items.Add(languageManager.AllLangFun("lang_cmbIpType1"));
            cmbIpType.SelectedIndex = 0;
            lblStaticIP.Text = languageManager.AllLangFun("lang_lblStaticIP");
            lblMask.Text = languageManager.AllLangFun("lang_lblMask");
            lblGateWay.Text = languageManager.AllLangFun("lang_lblGateWay");
            btnSet.Text = languageManager.AllLangFun("lang_btnSet");
        }

        private void InitAdImage()
        {
            // The click handler is hooked once here, while LoadAd swaps the image and the link
            // each time the language changes.
            img_ad.SizeMode = PictureBoxSizeMode.CenterImage;
            img_ad.Click += img_ad_Click;
        }

        /// <summary>
        /// Tag carries the link opened by img_ad_Click; ErrorImage is set to the same picture so a
        /// failed load still shows the logo.
        /// </summary>
        private void LoadAd()
        {
            if (zhFlag)
            {
                img_ad.ErrorImage = Properties.Resources.logo_lanse;
                img_ad.Image = Properties.Resources.logo_lanse;
                img_ad.Tag = "https://www.vendor.example/";

            }
            else
            {
                img_ad.ErrorImage = Properties.Resources.logo_big;
                img_ad.Image = Properties.Resources.logo_big;
                img_ad.Tag = "https://www.vendor-global.example/";
            }
        }

        private void img_ad_Click(object sender, EventArgs e)
        {
            // Opens the Tag only when it is a string or a Uri; any other Tag type is ignored.
            if (img_ad.Tag == null)
            {
                return;
            }
            var tag = img_ad.Tag;
            if (tag is string || tag is Uri)
            {
                img_ad.Tag.ToString().OpenBrowser();
            }
        }

        private void netWorkQuery()
        {
            // Rebuilds the adapter submenu from scratch each time it opens, so handlers are never
            // added twice to the same item.
            toStripMChoicNet.DropDownItems.Clear();
            adapterInfos = AdaptersHelper.GetAdapters();
            foreach (var dev in adapterInfos)
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = dev.Description;
                // An item is checked when its description equals NetCardName, or when it is the
                // only adapter, so with one adapter the choice needs no click.
                if (NetCardName == dev.Description)
                {
                    item.Checked = true;
                }
                else
                {
                    if (adapterInfos.Count == 1)
                    {
                        item.Checked = true;
                    }
                }
                item.Click += new EventHandler(contextMenuStrip1_ItemClick);
                toStripMChoicNet.DropDownItems.Add(item);
            }
        }
        /// <summary>
        /// 其他program修改当前网卡选择
        /// </summary>
        /// <param name="selectCardName"></param>
        public static void NetworkSelect(string selectCardName)
        {
            // Called from other code to change the adapter; because NetCardName is static, the
            // running form picks up the new choice the next time its submenu is rebuilt on
            // opening.
            MainForm mainForm = new MainForm();
            mainForm.netWorkQuery();
            NetCardName = selectCardName;
            configHelper.SaveNetCardConfigAsync(selectCardName, DeleteTmpIp);
        }
        private void contextMenuStrip1_ItemClick(object sender, EventArgs e)
        {
            // Unchecks every item so that only the clicked adapter stays checked.
            for (int i = 0; i < toStripMChoicNet.DropDownItems.Count; i++)
            {
                ((ToolStripMenuItem)toStripMChoicNet.DropDownItems[i]).Checked = false;
            }
            //选择的适配器
            var tsl = (ToolStripMenuItem)sender;
            tsl.Checked = true;
            // The item text is the adapter description, which judgeBrowserip later matches against
            // AdapterInfo.Description.
            NetCardName = tsl.Text;
            configHelper.SaveNetCardConfigAsync(NetCardName, DeleteTmpIp);
        }

        private void UIinit()
        {
            try
            {
                // Column names here must match the grid columns' DataPropertyName values, or the
                // bound grid will show added columns instead of filling the designer ones.
                dtDevice.Columns.Add(new DataColumn("deviceIP"));
                dtDevice.Columns.Add(new DataColumn("DeviceName"));
                dtDevice.Columns.Add(new DataColumn("MacAddr"));
                dtDevice.Columns.Add(new DataColumn("Version"));
                dtDevice.Columns.Add(new DataColumn("WebPage"));
                dtDevice.Columns.Add(new DataColumn("User_Web_Addr"));
                dtDevice.Columns.Add(new DataColumn("User_Para_Addr"));
                dtDevice.Columns.Add(new DataColumn("Flag"));
                dgv_devices.DataSource = dtDevice;
                // NetCard and DeleteTemIp are read without null checks, so a config without a
                // NetCard section throws and ends up in the message box below.
                NetCardName = configHelper.GetConfigCoreAsync().Result.NetCard.SelectedNetCardName;
                DeleteTmpIp = configHelper.GetConfigCoreAsync().Result.NetCard.DeleteTemIp;
                // The ?. guards only the config result itself; the defaults stay in use when that
                // result is null.
                username = configHelper.GetConfigCoreAsync().Result?.Login.UserName ?? username;
                pwd = configHelper.GetConfigCoreAsync().Result?.Login.Pwd ?? pwd;

                BroadcastPort = configHelper.GetBroadcastConfigCoreAsync().Result?.Port??BroadcastPort;
                LocalPort = configHelper.GetBroadcastConfigCoreAsync().Result?.LocalPort ?? LocalPort;
                KeyWords = configHelper.GetBroadcastConfigCoreAsync().Result?.Keyword ?? KeyWords;

                // Both endpoints use BroadcastPort, so they must be built after the config has
                // been read.
                ipEndPointAll = new IPEndPoint(IPAddress.Parse("255.255.255.255"), BroadcastPort);
                ipEndPointReceive = new IPEndPoint(IPAddress.Any, BroadcastPort);
                // The ARP result is not used here; judgeBrowserip calls the same method again when
                // it picks a temporary address.
                AdaptersHelper.GetARPResult();

                // The logger is created before Cef starts so that InitializeChromium's catch block
                // can log.
                serilogWrapper = new SerilogWrapper();
                Cef.EnableHighDPISupport();
                Cef.ExecuteProcess();
                // The cache folder is under the working directory, which can differ from
                // Application.StartupPath used for the other files.
                string path = Path.Combine(Directory.GetCurrentDirectory(), "CacheFile");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }    
                var settings = new CefSettings()
                {
                    CachePath = path,
                    Locale = "zh-CN"
                };
                // Cef.Initialize runs once per process; any exception up to this point skips
                // InitializeChromium, leaves chromeBrowser null and is only shown in a message
                // box.
                Cef.Initialize(settings);

                InitializeChromium();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }
        }

        /// <summary>
        /// Creates the browser with an empty URL inside panel3, replacing any earlier control
        /// there, and wires handlers that report to statusLabel and to this form.
        /// </summary>
        public void InitializeChromium()
        {
            try
            {
                if (this.panel3.Controls.Count > 0)
                {
                    this.panel3.Controls.Clear();
                }

                chromeBrowser = new ChromiumWebBrowser("");
                this.panel3.Controls.Add(chromeBrowser);
                chromeBrowser.Dock = DockStyle.Fill;
                chromeBrowser.RequestHandler = new RequestEventHandler(statusLabel);
                chromeBrowser.JsDialogHandler = new JsDialogHandler(statusLabel);
                chromeBrowser.FrameLoadStart += ChromeBrowser_FrameLoadStart;
                chromeBrowser.FrameLoadEnd += ChromeBrowser_FrameLoadEnd;
                chromeBrowser.LoadingStateChanged += OnBrowserLoadingStateChanged;
                chromeBrowser.StatusMessage += OnBrowserStatusMessage;
                chromeBrowser.DownloadHandler = new DownloadHandler();
                
            }
            catch (Exception ex)
            {
                serilogWrapper.Error("InitializeChromium:", ex,"DefaultError");

            }
        }


        private void OnBrowserLoadingStateChanged(object sender, LoadingStateChangedEventArgs args)
        {
            // CefSharp raises this event off the UI thread, so the update is marshalled before it
            // touches the label.
            chromeBrowser.InvokeOnUiThreadIfRequired(() =>
            {
                // The page counts as loading while it cannot be reloaded.
                SetIsLoading(!args.CanReload);
            });
        }

        private void SetIsLoading(bool isLoading)
        {
            isloadingData = isLoading;

            // Only hides the label once loading ends; this method does not show it again.
            if (isLoading == false)
            {
                this.statusLabel.Visible = false;
            }
        }

        private void OnBrowserStatusMessage(object sender, StatusMessageEventArgs args)
        {
            //Update the status message box with the browser's value
            chromeBrowser.InvokeOnUiThreadIfRequired(() =>
            {
                // Marshalled for the same reason as the loading state: the event arrives off the
                // UI thread.
                this.statusLabel.Text = args.Value;
            });
        }

        /// <summary>
        /// Runs after each frame load and judges the result by the length of the page source. Over
        /// 50 characters counts as loaded and marks the WebPage cell of the matching row; anything
        /// shorter clears the marks and reloads the last host, at most 3 times in a row.
        /// </summary>
        private async void ChromeBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            var url = e.Url;
            var html = await chromeBrowser.GetSourceAsync();
            //load固件更新html中可判断
            int htmllength = html.Length;
            Trace.WriteLine("加载内置网页返回的html的长度为：" + htmllength);
            Trace.WriteLine("加载内置网页返回的html的内容为：" + html);

            // Grid cells may be changed only on the UI thread, and this continuation can run
            // elsewhere.
            this.BeginInvoke(new Action(() =>
            {
                if (htmllength > 50)
                {
                    for (int i = 0; i < dgv_devices.Rows.Count; i++)
                    {
                        if (url.Contains(dgv_devices.Rows[i].Cells["deviceIP"].Value.ToString()))
                        {
                            currentWebPageMac = dgv_devices.Rows[i].Cells["MacAddr"].Value.ToString();
                            if (dgv_devices.CurrentRow != null)
                            {
                                if (currentWebPageMac == dgv_devices.CurrentRow.Cells["MacAddr"].Value.ToString())
                                {
                                    dgv_devices.Rows[i].Cells["WebPage"].Value = "√";
                                }
                                else
                                {
                                    dgv_devices.Rows[i].Cells["WebPage"].Value = "";
                                }
                            }
                        }
                        else
                        {
                            dgv_devices.Rows[i].Cells["WebPage"].Value = "";
                        }
                    }
                    return;
                }
                else
                {
                    // LoadNum goes 0, 1, 2, 3 across three reloads; the fourth short page lands
                    // here, resets the counter and shows the message instead of loading again.
                    if (LoadNum == 3)
                    {
                        LoadNum = 0;
                        // The code is set only so that the message reads "400:" followed by the
                        // page error text.
                        e.HttpStatusCode = 400;
                        MessageBox.Show(string.Format("{0}:{1}", e.HttpStatusCode, languageManager.AllLangFun("lang_WebPageErr")));
                        return;
                    }
                    //加载清空用户密码
                    for (int i = 0; i < dgv_devices.Rows.Count; i++)
                    {
                        // Forgets which device page was open, so new rows stop getting "√" until a
                        // page loads fully.
                        dgv_devices.Rows[i].Cells["WebPage"].Value = "";
                        currentWebPageMac = "";
                    }
                    // Stored HTTP login details are cleared so that the reload asks the device for
                    // credentials again.
                    var requestContext = chromeBrowser.GetBrowserHost().RequestContext;
                    requestContext?.ClearHttpAuthCredentials(null);

                    requestContext.ClearHttpAuthCredentialsAsync().ContinueWith(x =>
                                    {
                                        Console.WriteLine("RequestContext.ClearHttpAuthCredentials returned " + x.Result);
                                    });
                    // An empty port box means port 80.
                    var port = txtServerPort.Text == "" ? "80" : txtServerPort.Text;
                    chromeBrowser.Load("http://" + currentWebPageHost + ":" + port);
                    LoadNum++;
                    return;
                }

            }));


        }

        //加载内置网页
        private void ChromeBrowser_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {

        }
        //打开内置网页
        private void openCEFBrowser(string url)
        {
            // The host is kept for the reloads in ChromeBrowser_FrameLoadEnd; a URL that does not
            // parse as absolute leaves it empty.
            currentWebPageHost = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Host : "";
            chromeBrowser.Load(url);
            serilogWrapper.Information("加载内置网页：" + url, "DefaultInformation");
            Trace.WriteLine("加载内置网页：" + url);
        }

        //外置网页
        private void openDefaultBrowser(string url)
        {
            if (!url.Contains("http"))
            {
                url = "http://" + url;
            }
            url.OpenBrowser();
        }

        /// <summary>
        /// Opens the current row's device page in the embedded browser when flag is 0 and in the
        /// system browser otherwise. If an IP-enabled adapter shares the device's subnet, it opens
        /// at once; if not, it offers to add a temporary address on the chosen adapter, restarts
        /// the device, waits and then opens the page.
        /// </summary>
        private void judgeBrowserip(int flag)
        {
            var port = txtServerPort.Text == "" ? "80" : txtServerPort.Text;
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            adapterInfos.Clear();
            adapterInfos = AdaptersHelper.GetAdapters();
            // WMI gives each adapter's address list; only the first address and subnet of each
            // IP-enabled adapter are compared.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            var currentIndex = dgv_devices.CurrentRow.Index;
            var deviceIp = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
            // The device side of the subnet test uses the mask from the settings box, so it
            // depends on the last parameter read.
            string SubMask = txtMask.Text;
            foreach (ManagementObject en in moc)
            {
                if (Convert.ToBoolean(en["ipEnabled"]))
                {
                    try
                    {
                        // An adapter with no address list throws here; the error is shown and the
                        // loop moves on to the next adapter.
                        var NetIp = (en["IPAddress"] as string[])[0];
                        var NetMask = (en["IPSubnet"] as string[])[0];
                        if (DataTypeConversion.judgeNetSegment(NetIp, NetMask, deviceIp, SubMask))
                        {
                            if (flag == 0)
                            {
                                openCEFBrowser("http://" + deviceIp + ":" + port);
                            }
                            else
                            {
                                openDefaultBrowser("http://" + deviceIp + ":" + port);
                            }                    
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                }

            }
            // Finds the checked adapter; when none is checked, frmNetCard is shown and then the
            // item whose text equals NetCardName is checked. If none matches, select stays empty
            // and no adapter will get the address.
            string select = "";
            if (toStripMChoicNet.DropDownItems.Count > 0)
            {
                for (int i = 0; i < toStripMChoicNet.DropDownItems.Count; i++)
                {
                    ToolStripMenuItem item = (ToolStripMenuItem)toStripMChoicNet.DropDownItems[i];
                    if (item.Checked)
                    {
                        select = item.Text;
                        break;
                    }
                }
                if (select == "")
                {
                    frmNetCard frmNetCard = new frmNetCard();
                    if (frmNetCard.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                    for (int i = 0; i < toStripMChoicNet.DropDownItems.Count; i++)
                    {
                        ToolStripMenuItem item = (ToolStripMenuItem)toStripMChoicNet.DropDownItems[i];
                        if (item.Text == NetCardName)
                        {
                            select = NetCardName;
                            item.Checked = true;
                        }
                        else
                        {
                            item.Checked = false;
                        }
                    }
                }
            }
            // Nothing is changed on the adapters unless the user confirms.
            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_msg_addTempIP")))
            {
                //删除与设备ip相同网段的增加的临时ip
                if (temporaryIPs.Count > 0)
                {
                    // Removes addresses added earlier for this same device before adding a new
                    // one, and drops each context from DeleteTmpIp. Example: "12,15," without 12
                    // splits to ["12","15",""], filters to ["15",""] and joins back to "15,",
                    // keeping the trailing comma.
                    var list = temporaryIPs.FindAll(tx => tx.devIp == deviceIp);
                    if (list.Count>0)
                    {
                        for (int i = list.Count - 1; i >= 0; i--)
                        {
                            AdaptersHelper.DeleteIpAddressToInterface(list[i].NTEContext);
                            temporaryIPs.Remove(list[i]);
                            DeleteTmpIp = string.Join(",", DeleteTmpIp.Split(',').Where(context => context != list[i].NTEContext.ToString()));
                            list.RemoveAt(i);
                        }
                    }
                   
                }
                //分配临时IP
                string ipAddress;
                // Asks for candidate addresses until one is absent from the ARP table; an empty
                // candidate ends the whole method without adding anything.
                do
                {
                    ipAddress = DataTypeConversion.TemporaryIP(deviceIp);
                    if (ipAddress == "")
                    {
                        return;
                    }

                }
                while (AdaptersHelper.GetARPResult().Contains(ipAddress));

                // The restart, the wait and the page load below run whether or not an address was
                // added, as long as any adapter was found.
                if (adapterInfos.Count > 0)
                {

                    for (int i = 0; i < adapterInfos.Count; i++)
                    {
                        if (adapterInfos[i].Description == select)
                        {

                            int interfaceIndex = adapterInfos[i].InterfaceIndex;
                            uint NTEContext, NTEInstance;
                            uint netcard_error_code;
                            netcard_error_code = AdaptersHelper.AddIpAddressToInterface(ipAddress, "255.255.255.0", interfaceIndex, out NTEContext, out NTEInstance);
                            if (netcard_error_code != 0)
                            {
                                serilogWrapper.Warning(adapterInfos[i].Description + "添加临时IP失败", "DefaultInformation");
                            }
                            else
                            {
                                TemporaryIP temporaryIP = new TemporaryIP()
                                {
                                    devIp = deviceIp,
                                    NTEContext = NTEContext
                                };
                                temporaryIPs.Add(temporaryIP);
                                //记录临时IP
                                DeleteTmpIp = DeleteTmpIp + NTEContext.ToString() + ",";
                                configHelper.SaveNetCardConfigAsync(NetCardName, DeleteTmpIp);
                            }


                        }

                    }
                    MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_Reboot"));
                    // Passing null for sender and e makes the restart handler keep the device
                    // list, since it clears the grid only when both are set.
                    重启ToolStripMenuItem_Click(null, null);
                    // The waiting dialog runs Method while it is shown modally, so the page opens
                    // only after about 5 seconds.
                    FrmWaiting fw = FrmWaiting.getLoading();
                    fw.SetExecuteMethod(this.Method);
                    fw.ShowDialog();
                    if (flag == 0)
                    {
                        openCEFBrowser("http://" + deviceIp + ":" + port);
                    }
                    else
                    {
                        openDefaultBrowser("http://" + deviceIp + ":" + port);
                    }
                   
                }

            }
        }

        /// <summary>
        /// Updates the caption 10 times, 500 ms apart, about 5 seconds in all, then closes the
        /// shared waiting form.
        /// </summary>
        private void Method()
        {
            FrmWaiting fw = FrmWaiting.getLoading();
            for (int i = 1; i <= 10; i++)
            {
                fw.SetCaptionAndDescription(languageManager.AllLangFun("lang_webWaitingExcuting") + string.Format(" {0} / 10", i), "");
                Thread.Sleep(500);
            }
            FrmWaiting.getLoading().CloseLoadingForm();
        }
        /// <summary>
        /// 获取局域网广播包
        /// </summary>
        void udpReceived()
        {
            // Endless polling loop for a UdpClient, checked every 10 ms. Replies are told apart by
            // length: 4 bytes for status, 36 for a device announcement, and 67 up to 319 for a
            // parameter block. Grid and control changes go through Invoke or BeginInvoke because
            // the loop runs off the UI thread.
            byte[] receiveData = null;
            string receiveDataHex = null;
            string ipstr = "";
            string mac = "";
            string version = "";
            string DeviceName = "";
            do
            {
                Thread.Sleep(10);
                if (udpClient.Available > 0)
                {
                    try
                    {
                        // ipEndPointReceive is replaced with the sender's endpoint, which the log
                        // line below reports.
                        receiveData = udpClient.Receive(ref ipEndPointReceive);
                        // Spaces are removed so every byte is exactly two characters; Substring(6,
                        // 2) is byte 3.
                        receiveDataHex = DataTypeConversion.ByteToHexStr(receiveData).Replace(" ", "");
                        serilogWrapper.Information(string.Format("From{0}:{1}--Rcv  {2}", ipEndPointReceive.Address.ToString(), ipEndPointReceive.Port.ToString(), receiveDataHex), "DefaultInformation");
                        switch (receiveData.Length)
                        {
                            case 0X02:
                                break;
                            case 0X04:
                                // Status replies start with bytes FF 01; byte 3 holds the status
                                // and byte 2 the command it answers.
                                if (receiveDataHex.Substring(0, 2) == "FF" && receiveDataHex.Substring(2, 2) == "01")
                                {
                                    var status = receiveDataHex.Substring(6, 2);
                                    if (status == "4B")
                                    {
                                        // count4B makes the follow-up 0x04 frame go out only once
                                        // per action, even if the same reply arrives again.
                                        if (receiveDataHex.Substring(4, 2) == "05" && count4B == 0)
                                        {
                                            mac = dgv_devices.Rows[dgv_devices.CurrentRow.Index].Cells["MacAddr"].Value.ToString();
                                            SendFormat(mac, 0x04, username, pwd);
                                        }
                                        if (receiveDataHex.Substring(4, 2) == "04")
                                        {
                                            this.BeginInvoke(new Action(() =>
                                            {
                                                btnSet.Enabled = true;
                                            }));
                                        }
                                        count4B++;
                                    }
                                    else if (status == "50" && count50 == 0)
                                    {
                                        count50++;
                                        this.BeginInvoke(new Action(() =>
                                        {

                                            btnSet.Enabled = true;
                                            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                                            {
                                                frmLogin frmLogin = new frmLogin();
                                                frmLogin.ShowDialog();
                                            }
                                        }));

                                    }
                                    else if (status == "45" && count45 == 0)
                                    {
                                        count45++;
                                        this.BeginInvoke(new Action(() =>
                                        {
                                            btnSet.Enabled = true;
                                        }));
                                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));

                                    }

                                }
                                break;
                            case 0X24://36


                                Trace.WriteLine(DateTime.Now.ToString());

                                // Announcement frames start with FF 24 01; later fields sit at
                                // fixed byte offsets.
                                if (receiveDataHex.Substring(0, 2) == "FF" && receiveDataHex.Substring(2, 2) == "24" && receiveDataHex.Substring(4, 2) == "01")
                                {
                                    // Bytes 5 to 8 become a dotted address, e.g. hex "C0A80164"
                                    // gives 192.168.1.100.
                                    ipstr = int.Parse(receiveDataHex.Substring(10, 2), System.Globalization.NumberStyles.AllowHexSpecifier) + "." + int.Parse(receiveDataHex.Substring(12, 2), System.Globalization.NumberStyles.AllowHexSpecifier) + "." + int.Parse(receiveDataHex.Substring(14, 2), System.Globalization.NumberStyles.AllowHexSpecifier) + "." + int.Parse(receiveDataHex.Substring(16, 2), System.Globalization.NumberStyles.AllowHexSpecifier);

                                    // Bytes 9 to 14 become space-separated hex pairs, the same
                                    // text form as the MacAddr column and the filter below.
                                    mac = receiveDataHex.Substring(18, 2) + " " + receiveDataHex.Substring(20, 2) + " " + receiveDataHex.Substring(22, 2) + " " + receiveDataHex.Substring(24, 2) + " " + receiveDataHex.Substring(26, 2) + " " + receiveDataHex.Substring(28, 2);

                                    // A MAC already in the table is skipped, so repeated
                                    // announcements add no duplicate rows.
                                    if (dtDevice.Select("MacAddr = '" + mac + "' ").Length == 0)
                                    {
                                        // Version is a little-endian 16-bit number from bytes 15
                                        // and 16, e.g. 0x0A, 0x01 gives 10 + 256 = 266.
                                        version = (int.Parse(receiveDataHex.Substring(30, 2), System.Globalization.NumberStyles.AllowHexSpecifier) + int.Parse(receiveDataHex.Substring(32, 2), System.Globalization.NumberStyles.AllowHexSpecifier) * 256).ToString();
                                        // The name comes from bytes 19 to 34, 16 bytes, with NUL
                                        // padding removed.
                                        DeviceName = DataTypeConversion.ConvertHexToString(receiveDataHex.Substring(38, 32)).Replace("\0", "");
                                        this.Invoke(new EventHandler(delegate
                                        {
                                            if (mac == currentWebPageMac)
                                            {
                                                // Only the first five columns are filled here; the
                                                // remaining ones stay DBNull, which the upgrade
                                                // handlers read as empty text.
                                                dtDevice.Rows.Add(ipstr, DeviceName, mac, version,"√");
                                            }
                                            else
                                            {
                                                dtDevice.Rows.Add(ipstr, DeviceName, mac, version, "");
                                            }

                                            Trace.WriteLine(DateTime.Now.ToString());
                                            if (dtDevice.Rows.Count > 0)
                                            {
                                                dgv_devices.ClearSelection();
                                            }
                                        }));
                                    }
                                }
                                break;
                            // These lengths are 67 plus a multiple of 63, up to four more blocks;
                            // only the first 67 bytes are kept.
                            case 67:
                            case 130:
                            case 193:
                            case 256:
                            case 319:
                                this.BeginInvoke(new Action(() =>
                                {
                                    ReadParamBuf = DataTypeConversion.subBytes(receiveData, 0, 67);
                                    bool IP_MSB_First = true;
                                    // The top bit of byte 3 selects IP type index 0 and a clear
                                    // bit selects index 1; btnSet_Click writes the same bit back
                                    // as 0x80 or 0x00.
                                    if (Convert.ToString(ReadParamBuf[3], 2).PadLeft(8, '0').Substring(0, 1) == "1")
                                    {
                                        cmbIpType.SelectedIndex = 0;
                                    }
                                    else
                                    {
                                        cmbIpType.SelectedIndex = 1;
                                    }
                                    // Address, gateway and mask are 4 bytes each at offsets 9, 13
                                    // and 17.
                                    txtStaticIP.Text = DataTypeConversion.byteArryToIP(DataTypeConversion.subBytes(ReadParamBuf, 9, 4), IP_MSB_First);
                                    txtGateWay.Text = DataTypeConversion.byteArryToIP(DataTypeConversion.subBytes(ReadParamBuf, 13, 4), IP_MSB_First);
                                    txtMask.Text = DataTypeConversion.byteArryToIP(DataTypeConversion.subBytes(ReadParamBuf, 17, 4), IP_MSB_First);
                                    // The port is little-endian in bytes 6 and 7, e.g. 0x50, 0x00
                                    // gives 80.
                                    txtServerPort.Text = (ReadParamBuf[6] + ReadParamBuf[7] * 256).ToString();
                                    Trace.WriteLine("赋值完成！！！");
                                }));

                                break;
                        }

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);

                    }
                }
            }
            while (true);
        }
        /// <summary>
        /// Accepts anything IPAddress.Parse accepts, including IPv6 text and shortened IPv4 forms.
        /// </summary>
        private bool isIP(string IpStr)
        {
            try
            {
                IPAddress.Parse(IpStr);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Builds a 22-byte frame: 0xFF, 0x13, the command, MAC in bytes 3 to 8, user in 9 to 14,
        /// password in 15 to 20 and an LRC in byte 21. Shorter names leave zeros; a password of 8
        /// bytes or more runs past the buffer, the exception is shown, and null is returned.
        /// </summary>
        private byte[] SendFormat(string DevMac, byte CMD, string username, string pwd)
        {
            try
            {
                byte[] sendBuf;
                sendBuf = new byte[22];

                sendBuf[0] = 0xff;
                sendBuf[1] = 0x13;
                sendBuf[2] = CMD;

                byte[] devMacArry = DataTypeConversion.HexStringToByteArray(DevMac);
                byte[] UserArr = Encoding.Default.GetBytes(username);
                byte[] PwdArr = Encoding.Default.GetBytes(pwd);
                for (int i = 0; i < devMacArry.Length; i++)
                {
                    sendBuf[i + 3] = devMacArry[i];
                }
                for (int i = 0; i < UserArr.Length; i++)
                {
                    sendBuf[i + 9] = UserArr[i];
                }
                for (int i = 0; i < PwdArr.Length; i++)
                {
                    sendBuf[i + 15] = PwdArr[i];
                }
                // The last byte is zeroed first so that the checksum covers a zero in its own
                // slot.
                sendBuf[sendBuf.Length - 1] = 0x00;
                sendBuf[sendBuf.Length - 1] = DataTypeConversion.LRC(sendBuf);
                // The log copy blanks bytes 15 to 20 so the password does not appear in the log.
                byte[] logBuf = (byte[])sendBuf.Clone();
                Array.Clear(logBuf, 15, 6);
                serilogWrapper.Information(string.Format("{0}:{1}--send  {2}", ipEndPointAll.Address.ToString(), ipEndPointAll.Port.ToString(), DataTypeConversion.ByteToHexStr(logBuf)), "DefaultInformation");
                return sendBuf;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Same layout as the short frame but with 0x56 as the second byte and the payload copied
        /// from byte 21, where the short frame keeps its checksum. With length 67 the frame is 89
        /// bytes, the payload fills 21 to 87 and the LRC goes in 88.
        /// </summary>
        private byte[] SendFormat(string DevMac, byte CMD, string username, string pwd, byte[] buf, int length)
        {
            try
            {
                byte[] sendBuf;
                sendBuf = new byte[22 + length];
                for (int kt = 0; kt < sendBuf.Length; kt++)
                {
                    sendBuf[kt] = 0x00;
                }
                sendBuf[0] = 0xff;
                sendBuf[1] = 0x56;
                sendBuf[2] = CMD;

                byte[] devMacArry = DataTypeConversion.HexStringToByteArray(DevMac);
                byte[] UserArr = Encoding.Default.GetBytes(username);
                byte[] PwdArr = Encoding.Default.GetBytes(pwd);

                for (int i = 0; i < devMacArry.Length; i++)
                {
                    sendBuf[i + 3] = devMacArry[i];
                }
                for (int i = 0; i < UserArr.Length; i++)
                {
                    sendBuf[i + 9] = UserArr[i];
                }
                for (int i = 0; i < PwdArr.Length; i++)
                {
                    sendBuf[i + 15] = PwdArr[i];
                }

                buf.CopyTo(sendBuf, 21);
                sendBuf[sendBuf.Length - 1] = DataTypeConversion.LRC(sendBuf);

                byte[] logBuf = (byte[])sendBuf.Clone();
                Array.Clear(logBuf, 15, 6);
                serilogWrapper.Information(string.Format("{0}:{1}--send  {2}", ipEndPointAll.Address.ToString(), ipEndPointAll.Port.ToString(), DataTypeConversion.ByteToHexStr(logBuf)), "DefaultInformation");
                return sendBuf;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return null;
        }
        #region 菜单控件
        //删除临时IP
        private void tolStripMClsIP_Click(object sender, EventArgs e)
        {
            // Removes every address recorded in DeleteTmpIp, including those from earlier runs,
            // then clears the record and tells the user; with an empty record nothing is shown.
            try
            {
                if (!DeleteTmpIp.Equals(""))
                {
                    string[] str = DeleteTmpIp.Split(',');
                    for (int i = 0; i < str.Length - 1; i++)
                    {
                        AdaptersHelper.DeleteIpAddressToInterface(uint.Parse(str[i]));
                    }
                    DeleteTmpIp = "";
                    configHelper.SaveNetCardConfigAsync(NetCardName, DeleteTmpIp);
                    MyMessageBox.Show(languageManager.AllLangFun("lang_msg_clearIp"));
                }

            }
            catch
            { }
        }
        //退出
        private void toStripMExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Refreshes the adapter list each time the main menu opens, so new or removed adapters
        /// show up.
        /// </summary>
        private void tostripMenu_DropDownOpened(object sender, EventArgs e)
        {
            netWorkQuery();
        }

        private void 用户名和密码设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opened modal and topmost so it stays above the main window.
            frmLogin frmLogin = new frmLogin();
            frmLogin.Focus();
            frmLogin.BringToFront();
            frmLogin.TopMost = true;
            frmLogin.ShowDialog();
        }

        private void lang_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The flag is saved as "True" or "False", which initLanguageConfig reads back at the
            // next start.
            if (zhFlag)//切换为En
            {
                zhFlag = false;
            }
            else //切换为中文
            {
                zhFlag = true;
            }
            //保存语言配置
            configHelper.SaveLangConfigAsync(zhFlag.ToString());
            UIlanguageChange();
        }
        #endregion
        #region DatagridView控件

        /// <summary>
        /// A click on any data row reads that device's settings into the boxes; a right click then
        /// also selects the row and shows the device menu, after the read has finished. Errors here
        /// are only logged.
        /// </summary>
        private async void dgv_devices_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            try
            {
                //获取设备信息显示参数
                if (e.RowIndex >= 0)
                {
                    // The one-shot status guards start again for this action.
                    count4B = 0;
                    count50 = 0;
                    count45 = 0;
                    string mac = dgv_devices.Rows[e.RowIndex].Cells["MacAddr"].Value.ToString();
                    string devip = dgv_devices.Rows[e.RowIndex].Cells["deviceIP"].Value.ToString();
                    // The device is looked up by both MAC and IP, the same key AddSearchedDevice
                    // uses.
                    DiscoveredDevice device = SearchedDevices.Find(tx => tx.MAC == mac && tx.IP == devip);
                    if (device != null)
                    {
                        txtGateWay.Text = "";
                        txtMask.Text = "";
                        txtStaticIP.Text = "";

                        // Despite the name, this checks only that the local address recorded at
                        // discovery is still one of this host's addresses.
                        bool isSameSegment = Dns.GetHostAddresses(Dns.GetHostName()).ToList().Exists(tx => tx.ToString() == device.LocalIP);
                        if (isSameSegment == false)
                        {
                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_LocalIPMiss"));
                            return;
                        }

                        // The connector is static and shared by all actions; it is rebuilt only
                        // when the bound local address changes, with the broadcast address and the
                        // device port as target.
                        if (UdpSocketDeviceManager.Connector == null)
                        {
                            udpSocketDeviceManager.InitConnector(IPAddress.Parse(device.LocalIP), device.LocalPort, IPAddress.Broadcast, device.DevPort);
                        }
                        else
                        {
                            if (UdpSocketDeviceManager.Connector.BindIP.ToString() != device.LocalIP)
                            {

                                udpSocketDeviceManager.InitConnector(IPAddress.Parse(device.LocalIP), device.LocalPort, IPAddress.Broadcast, device.DevPort);
                            }
                        }
                        if (device.ProtolFlag == 0)//老协议
                        {
                            ReadParamBuf = new byte[67];
                            // Command 0x03 with a 1-second wait; the reply is handled by
                            // ReceiveData on this thread.
                            var receiveData = await udpSocketDeviceManager.SendWaitRecv(SendFormat(mac, 0x03, username, pwd), TimeSpan.FromSeconds(1));
                            var receiveDataHex = DataTypeConversion.ByteToHexStr(receiveData).Replace(" ", "");
                            ReceiveData(receiveDataHex, receiveData);
                        }
                        else //新协议
                        {
                            var command = new CommonCmd()
                            {
                                Ver = "1.0",
                                Msg = "GETPARA",
                                ParamType = "JSON",
                                Cmd = "IP",
                                User = username,
                                Pwd = pwd,
                                Mac = mac
                            };
                            var sendJson = JSON_Flag + JsonConvert.SerializeObject(command) + JSON_Flag;
                            var receiveData = await udpSocketDeviceManager.SendWaitRecv(Encoding.UTF8.GetBytes(sendJson), TimeSpan.FromSeconds(1));
                            // The reply is decoded as UTF-8 and stripped of the marker before
                            // deserializing.
                            QueryACKCmd result = JsonConvert.DeserializeObject<QueryACKCmd>(Encoding.UTF8.GetString(receiveData, 0, receiveData.Length).Replace(JSON_Flag, ""));
                            if (result.Err == 0)
                            {
                                // "DHCP" selects index 1; any other type selects index 0, matching
                                // the STATIC/DHCP mapping in btnSet_Click.
                                if (result.Cmd.IpType == "DHCP")
                                {
                                    cmbIpType.SelectedIndex = 1;
                                }
                                else
                                {
                                    cmbIpType.SelectedIndex = 0;
                                }
                                txtStaticIP.Text = result.Cmd.Ip;
                                txtGateWay.Text = result.Cmd.GateWay;
                                txtMask.Text = result.Cmd.SubMask;
                            }
                            else
                            {
                                // Error codes 1 to 6 each map to a message; code 4 also offers the
                                // login dialog, and other codes show nothing.
                                switch (result.Err)
                                {
                                    case 1:
                                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_MSGInvalid"));
                                        break;
                                    case 2:
                                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_TYPEInvalid"));
                                        break;
                                    case 3:
                                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_CMDInvalid"));
                                        break;
                                    case 4:
                                        if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                                        {
                                            frmLogin frmLogin = new frmLogin();
                                            frmLogin.ShowDialog();
                                        }
                                        break;
                                    case 5:
                                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_ParamErr"));
                                        break;
                                    case 6:
                                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));
                                        break;
                                }

                            }
                        }

                    }



                }
                // Selecting the row and setting CurrentCell makes the context menu actions work on
                // the clicked row.
                if (e.Button == MouseButtons.Right && e.RowIndex >= 0)
                {
                    dgv_devices.ClearSelection();
                    dgv_devices.Rows[e.RowIndex].Selected = true;
                    dgv_devices.CurrentCell = dgv_devices.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    contextMenuDevRight.Show(MousePosition.X, MousePosition.Y);//弹出菜单

                }

            }
            catch (Exception ex)
            {
                serilogWrapper.Error("dgv_devices_CellMouseUp:", ex,"DefaultError");
            }
        }

        /// <summary>
        /// Handles a byte-frame reply on the UI thread, where the awaits resume, so it touches
        /// controls without Invoke. It mirrors the parsing in udpReceived for status replies and
        /// parameter blocks.
        /// </summary>
        private async void ReceiveData(string receiveDataHex, byte[] recieveData)
        {
            switch (recieveData.Length)
            {
                case 0X04:
                    if (receiveDataHex.Substring(0, 2) == "FF" && receiveDataHex.Substring(2, 2) == "01") 
                    {
                        var status = receiveDataHex.Substring(6, 2);
                        // Each error prompt appears at most once per action because of the
                        // counters reset at the start of each handler.
                        if (status == "50" && count50 == 0)
                        {
                            count50++;
                            btnSet.Enabled = true;
                            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                            {
                                frmLogin frmLogin = new frmLogin();
                                frmLogin.ShowDialog();
                            }
                        }
                        else if (status == "45" && count45 == 0)
                        {
                            count45++;
                            btnSet.Enabled = true;
                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));

                        }
                        else if (status == "4B" && count4B == 0)
                        {
                            // A status reply to command 0x05 sends the follow-up 0x04 frame and
                            // handles its reply recursively. In that inner call count4B is still
                            // 0, because the increment below runs only after the awaited reply
                            // returns, so a reply to 0x04 re-enables btnSet and the counter ends
                            // at 2.
                            if (receiveDataHex.Substring(4, 2) == "05" && count4B == 0)
                            {
                                string mac = dgv_devices.Rows[dgv_devices.CurrentRow.Index].Cells["MacAddr"].Value.ToString();
                                var saveReceiveData = await udpSocketDeviceManager.SendWaitRecv(SendFormat(mac, 0x04, username, pwd), TimeSpan.FromSeconds(1));
                                var saveReceiveDataHex = DataTypeConversion.ByteToHexStr(saveReceiveData).Replace(" ", "");
                                ReceiveData(saveReceiveDataHex, saveReceiveData);
                            }
                            if (receiveDataHex.Substring(4, 2) == "04")
                            {

                                btnSet.Enabled = true;
                            }
                            count4B++;
                        }
                    }
                    break;
                case 67:
                case 130:
                case 193:
                case 256:
                case 319:
                    // Same layout as in udpReceived: type bit in byte 3, addresses at 9, 13 and
                    // 17, port in bytes 6 and 7.
                    ReadParamBuf = DataTypeConversion.subBytes(recieveData, 0, 67);
                    bool IP_MSB_First = true;
                    if (Convert.ToString(ReadParamBuf[3], 2).PadLeft(8, '0').Substring(0, 1) == "1")
                    {
                        cmbIpType.SelectedIndex = 0;
                    }
                    else
                    {
                        cmbIpType.SelectedIndex = 1;
                    }
                    txtStaticIP.Text = DataTypeConversion.byteArryToIP(DataTypeConversion.subBytes(ReadParamBuf, 9, 4), IP_MSB_First);
                    txtGateWay.Text = DataTypeConversion.byteArryToIP(DataTypeConversion.subBytes(ReadParamBuf, 13, 4), IP_MSB_First);
                    txtMask.Text = DataTypeConversion.byteArryToIP(DataTypeConversion.subBytes(ReadParamBuf, 17, 4), IP_MSB_First);
                    txtServerPort.Text = (ReadParamBuf[6] + ReadParamBuf[7] * 256).ToString();
                    break;
            }

           
        }

        private void dgv_devices_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A left double-click opens the embedded browser; other buttons do nothing.
            if (e.Button == MouseButtons.Left)
            {
                judgeBrowserip(0);
            }

        }
        #endregion
        #region 右键菜单
        //重启设备
        private async void 重启ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Restarts the current row's device with byte command 0x02 or the JSON RESET command.
            // When called from the menu, with both arguments set, it clears the device list
            // afterwards; judgeBrowserip calls it with nulls to keep the list.
            count4B = 0;
            count50 = 0;
            count45 = 0;
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            try
            {
                var currentIndex = dgv_devices.CurrentRow.Index;
                string mac = dgv_devices.Rows[currentIndex].Cells["MacAddr"].Value.ToString();
                string devip = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
                DiscoveredDevice device = SearchedDevices.Find(tx => tx.MAC == mac && tx.IP == devip);
                if (device != null)
                {
                    bool isSameSegment = Dns.GetHostAddresses(Dns.GetHostName()).ToList().Exists(tx => tx.ToString() == device.LocalIP);
                    if (isSameSegment == false)
                    {
                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_LocalIPMiss"));
                        return;
                    }
                    // The same connector rules as in dgv_devices_CellMouseUp.
                    if (UdpSocketDeviceManager.Connector == null)
                    {
                        udpSocketDeviceManager.InitConnector(IPAddress.Parse(device.LocalIP), device.LocalPort, IPAddress.Broadcast, device.DevPort);
                    }
                    else
                    {
                        if (UdpSocketDeviceManager.Connector.BindIP.ToString() != device.LocalIP)
                        {

                            udpSocketDeviceManager.InitConnector(IPAddress.Parse(device.LocalIP), device.LocalPort, IPAddress.Broadcast, device.DevPort);
                        }
                    }
                    if (device.ProtolFlag == 0)
                    {
                        var receiveData = await udpSocketDeviceManager.SendWaitRecv(SendFormat(mac, 0x02, username, pwd), TimeSpan.FromSeconds(1));
                        var receiveDataHex = DataTypeConversion.ByteToHexStr(receiveData).Replace(" ", "");
                        ReceiveData(receiveDataHex, receiveData);
                    }
                    else
                    {
                        var command = new CommonCmd()
                        {
                            Ver = "1.0",
                            Msg = "CONTROL",
                            ParamType = "JSON",
                            Cmd = "RESET",
                            User = username,
                            Pwd = pwd,
                            Mac = mac
                        };
                        var sendJson = JSON_Flag + JsonConvert.SerializeObject(command) + JSON_Flag;
                        var receiveData = await udpSocketDeviceManager.SendWaitRecv(Encoding.UTF8.GetBytes(sendJson), TimeSpan.FromSeconds(1));
                        ACKCmd result = JsonConvert.DeserializeObject<ACKCmd>(Encoding.UTF8.GetString(receiveData, 0, receiveData.Length).Replace(JSON_Flag, ""));
                        switch (result.Err)
                        {
                            // Success shows nothing; codes 1 to 6 map to the same messages as the
                            // other JSON actions.
                            case 0:

                                break;
                            case 1:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_MSGInvalid"));
                                break;
                            case 2:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_TYPEInvalid"));

                                break;
                            case 3:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_CMDInvalid"));
                                break;
                            case 4:
                                if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                                {
                                    frmLogin frmLogin = new frmLogin();

                                    frmLogin.ShowDialog();
                                }
                                break;
                            case 5:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_ParamErr"));
                                break;
                            case 6:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));
                                break;
                        }
                    }
                    if (sender != null && e != null)
                    {
                        dtDevice.Rows.Clear();
                        SearchedDevices.Clear();
                    }

                }
            }
            catch (Exception ex)
            {
                serilogWrapper.Error("dgv_devices_CellMouseUp:", ex,"DefaultError");
            }
        }
        //恢复出厂设置
        private async void 恢复出厂ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Sends byte command 0x0B or the JSON RELOAD command to the current row's device. The
            // list is cleared afterwards even when no matching device was found.
            count4B = 0;
            count50 = 0;
            count45 = 0;
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            try
            {
                var currentIndex = dgv_devices.CurrentRow.Index;
                string mac = dgv_devices.Rows[currentIndex].Cells["MacAddr"].Value.ToString();
                string devip = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
                DiscoveredDevice device = SearchedDevices.Find(tx => tx.MAC == mac && tx.IP == devip);
                if (device != null)
                {
                    bool isSameSegment = Dns.GetHostAddresses(Dns.GetHostName()).ToList().Exists(tx => tx.ToString() == device.LocalIP);
                    if (isSameSegment == false)
                    {
                        MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_LocalIPMiss"));
                        return;
                    }
                    if (UdpSocketDeviceManager.Connector == null)
                    {
                        udpSocketDeviceManager.InitConnector(IPAddress.Parse(device.LocalIP), device.LocalPort, IPAddress.Broadcast, device.DevPort);
                    }
                    else
                    {
                        if (UdpSocketDeviceManager.Connector.BindIP.ToString() != device.LocalIP)
                        {

                            udpSocketDeviceManager.InitConnector(IPAddress.Parse(device.LocalIP), device.LocalPort, IPAddress.Broadcast, device.DevPort);
                        }
                    }
                    if (device.ProtolFlag == 0)
                    {
                        var receiveData = await udpSocketDeviceManager.SendWaitRecv(SendFormat(mac, 0x0B, username, pwd), TimeSpan.FromSeconds(1));
                        var receiveDataHex = DataTypeConversion.ByteToHexStr(receiveData).Replace(" ", "");
                        ReceiveData(receiveDataHex, receiveData);
                    }
                    else
                    {
                        var command = new CommonCmd()
                        {
                            Ver = "1.0",
                            Msg = "CONTROL",
                            ParamType = "JSON",
                            Cmd = "RELOAD",
                            User = username,
                            Pwd = pwd,
                            Mac = mac
                        };
                        var sendJson = JSON_Flag + JsonConvert.SerializeObject(command) + JSON_Flag;
                        var receiveData = await udpSocketDeviceManager.SendWaitRecv(Encoding.UTF8.GetBytes(sendJson), TimeSpan.FromSeconds(1));
                        ACKCmd result = JsonConvert.DeserializeObject<ACKCmd>(Encoding.UTF8.GetString(receiveData, 0, receiveData.Length).Replace(JSON_Flag, ""));
                        switch (result.Err)
                        {
                            case 0:

                                break;
                            case 1:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_MSGInvalid"));
                                break;
                            case 2:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_TYPEInvalid"));
                                break;
                            case 3:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_CMDInvalid"));
                                break;
                            case 4:
                                if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                                {
                                    frmLogin frmLogin = new frmLogin();

                                    frmLogin.ShowDialog();
                                }
                                break;
                            case 5:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_ParamErr"));
                                break;
                            case 6:
                                MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));
                                break;
                        }
                    }
                }
                dtDevice.Rows.Clear();
                SearchedDevices.Clear();
            }
            catch (Exception ex)
            {
                serilogWrapper.Error("恢复出厂ToolStripMenuItem_Click:", ex,"DefaultError");
            }
        }
        //浏览器打开
        private void 外置网页配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
         
            // Same path as a double-click but opens the page in the system browser.
            judgeBrowserip(1);
           
        }
        #endregion

        private async void btn_search_Click(object sender, EventArgs e)
        {
            // Clears the results and the settings boxes, then disables search, settings and grid
            // while both probes run, re-enabling them on success and on failure.
            count4B = 0;
            count50 = 0;
            count45 = 0;
            dtDevice.Rows.Clear();
            SearchedDevices.Clear();
            txtGateWay.Text = "";
            txtMask.Text = "";
            txtStaticIP.Text = "";
            try
            {
                btn_search.Enabled = grpBasicSet.Enabled = dgv_devices.Enabled = false;

                // Each probe gets its own 2-second token; the empty registration does nothing.
                CancellationTokenSource cancelToken = new CancellationTokenSource(TimeSpan.FromMilliseconds(2000));
                cancelToken.Token.Register(() => { });

                //获取可用端口
                var LocalPort = IPAndPortHelper.GetFirstAvailablePort(5000);
                //广播
                await broadcastManager.StartSearch(cancelToken.Token, AddSearchedDevice, $"{KeyWords}:{BroadcastPort}", LocalPort, 0);

                // 广播udp协议
                var jsonCancelToken = new CancellationTokenSource(TimeSpan.FromMilliseconds(2000));
                // The second probe uses mode 1 and the same local port; its replies also go
                // through AddSearchedDevice.
                var protocolParse = new SearchCmd()
                {
                    Ver = "1.0",
                    SearchMsg = "SEARCH",
                    DevType = "ETH"
                };
                var broadcastJson = JSON_Flag + JsonConvert.SerializeObject(protocolParse) + JSON_Flag;
                await broadcastManager.StartSearch(jsonCancelToken.Token, AddSearchedDevice, broadcastJson, LocalPort, 1);
                btn_search.Enabled = grpBasicSet.Enabled = dgv_devices.Enabled = true;

            }
            catch (Exception ex)
            {
                serilogWrapper.Error("btn_search_Click:", ex,"DefaultError");
                btn_search.Enabled = grpBasicSet.Enabled = dgv_devices.Enabled = true;
            }
        }

        private Task AddSearchedDevice(DiscoveredDevice device)
        {
            // Called once per reply on a pool thread. The lock makes lookup and update one step
            // per device, and the table changes run on the UI thread through Invoke, which blocks
            // until they finish.
            return Task.Run(() =>
            {
                try
                {

                    lock (LocalDevicesLocker)
                    {
                        // MAC and IP together are the key, so the same MAC at a new IP gets its
                        // own row.
                        var discoveredDevice = SearchedDevices.Find(tx => tx.MAC == device.MAC && tx.IP == device.IP);
                        // 表格绑定在界面上：行的增改在界面线程里做
                        this.Invoke(new Action(() =>
                        {
                            // A new device adds a row with all eight columns; a known device
                            // replaces its list entry and updates the row in place.
                            if (discoveredDevice == null)
                            {
                                SearchedDevices.Add(device);
                                if (device.MAC == currentWebPageMac)
                                {
                                    dtDevice.Rows.Add(device.IP, device.DevName, device.MAC, device.ETHVersion, "√", device.User_Web_Addr, device.User_Para_Addr, device.Flag);
                                }
                                else
                                {
                                    dtDevice.Rows.Add(device.IP, device.DevName, device.MAC, device.ETHVersion, "", device.User_Web_Addr, device.User_Para_Addr, device.Flag);
                                }
                            }
                            else
                            {
                                SearchedDevices.Remove(discoveredDevice);
                                SearchedDevices.Add(device);
                                // Single quotes are doubled so they stay literal inside the
                                // DataTable filter text.
                                var dr = dtDevice.Select("MacAddr = '" + device.MAC?.Replace("'", "''") + "' and deviceIP = '" + device.IP?.Replace("'", "''") + "'");
                                dr[0]["DeviceName"] = device.DevName;
                                dr[0]["Version"] = device.ETHVersion;
                                dr[0]["User_Web_Addr"] = device.User_Web_Addr;
                                dr[0]["User_Para_Addr"] = device.User_Para_Addr;
                                dr[0]["Flag"] = device.Flag;
                            }
                        }));
                        Trace.WriteLine(DateTime.Now.ToString());
                        // The refresh is queued without waiting so the lock is released sooner.
                        this.BeginInvoke(new Action(() =>
                        {
                            if (dtDevice.Rows.Count > 0)
                            {
                                dgv_devices.Refresh();
                            }
                        }));
                    }


                }
                catch (Exception ex)
                {
                    serilogWrapper.Error("AddSearchedDevice:", ex,"DefaultError");
                }
            });
        }

        private void cmbIpType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The count check skips the event fired while UIlanguageChange clears and re-adds the
            // items; index 0 enables the static address fields and index 1 disables them.
            if (cmbIpType.Items.Count >= 2)
            {
                if (cmbIpType.SelectedIndex == 0)
                {
                    txtStaticIP.Enabled = true;
                    txtMask.Enabled = true;
                    txtGateWay.Enabled = true;
                }
                else
                {
                    txtStaticIP.Enabled = false;
                    txtMask.Enabled = false;
                    txtGateWay.Enabled = false;
                  
                }
            }
        }
        /// <summary>
        /// One-shot guards for the status codes 4B, 50 and 45; each action resets them so that each
        /// status acts at most once per action.
        /// </summary>
        int count4B, count50, count45;
        /// <summary>
        /// Checks that gateway, mask and address are filled and parse, in that order, focusing the
        /// first bad box. It then writes them to the current row's device, as a 67-byte block for
        /// byte-frame devices or as a JSON SETPARA command, and re-enables the button when done.
        /// </summary>
        private async void btnSet_Click(object sender, EventArgs e)
        {
            count4B = 0;
            count50 = 0;
            count45 = 0;
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(txtGateWay.Text))
            {

                MessageBox.Show(languageManager.AllLangFun("lang_Hint_Null_GateWay"));
                return;
            }
            if (string.IsNullOrEmpty(txtMask.Text))
            {
                MessageBox.Show(languageManager.AllLangFun("lang_Hint_Null_SubnetMask"));
                return;
            }
            if (string.IsNullOrEmpty(txtStaticIP.Text))
            {

                MessageBox.Show(languageManager.AllLangFun("lang_Hint_Null_StaticIP"));
                return;
            }
            if (isIP(txtGateWay.Text) == false)
            {
                MessageBox.Show(languageManager.AllLangFun("lang_Hint_GateWay"));
                txtGateWay.Focus();
                return;
            }
            if (isIP(txtMask.Text) == false)
            {
                MessageBox.Show(languageManager.AllLangFun("lang_Hint_SubnetMask"));
                txtMask.Focus();
                return;
            }
            if (isIP(txtStaticIP.Text) == false)
            {
                MessageBox.Show(languageManager.AllLangFun("lang_Hint_StaticIP"));
                txtStaticIP.Focus();
                return;
            }
            {
                try
                {

                    btnSet.Enabled = false;
                    var currentIndex = dgv_devices.CurrentRow.Index;

                    string mac = dgv_devices.Rows[currentIndex].Cells["MacAddr"].Value.ToString();
                    string devip = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
                    DiscoveredDevice device = SearchedDevices.Find(tx => tx.MAC == mac && tx.IP == devip);
                    if (device != null)
                    {
                        if (device.ProtolFlag == 0)//老协议
                        {
                            // The block starts as a copy of the last read so that untouched fields
                            // are written back unchanged.
                            byte[] sendbuf = new byte[67];
                            ReadParamBuf.CopyTo(sendbuf, 0);
                            if (cmbIpType.SelectedIndex == 1)
                            {
                                sendbuf[3] = 0x00;
                            }
                            else
                            {
                                sendbuf[3] = 0X80;
                            }

                            var tmpIp = IPAddress.Parse(txtStaticIP.Text).GetAddressBytes().Reverse().ToArray();
                            var tmpGateWay = IPAddress.Parse(txtGateWay.Text).GetAddressBytes().Reverse().ToArray();
                            var tmpMask = IPAddress.Parse(txtMask.Text).GetAddressBytes().Reverse().ToArray();
                            tmpIp.CopyTo(sendbuf, 9);
                            tmpGateWay.CopyTo(sendbuf, 13);
                            tmpMask.CopyTo(sendbuf, 17);
                            var tmpbuf = DataTypeConversion.HexStringToByteArray(mac);
                            // The MAC goes into bytes 53 to 58 of the block, as well as into the
                            // frame header.
                            tmpbuf.CopyTo(sendbuf, 53);
                            // Command 0x05 with the 67-byte payload makes an 89-byte frame.
                            var receiveData = await udpSocketDeviceManager.SendWaitRecv(SendFormat(mac, 0x05, username, pwd, sendbuf, 67), TimeSpan.FromSeconds(1));
                            var receiveDataHex = DataTypeConversion.ByteToHexStr(receiveData).Replace(" ", "");
                            ReceiveData(receiveDataHex, receiveData);
                        }
                        else //新协议
                        {
                            var command = new SetCmd()
                            {
                                Ver = "1.0",
                                SetMsg = "SETPARA",
                                ParamType = "JSON",
                                CmdSet = new CMDset()
                                {
                                    CmdType = "IP",
                                    IpType = cmbIpType.SelectedIndex == 0 ? "STATIC" : "DHCP",
                                    Ip = txtStaticIP.Text,
                                    SubMask = txtMask.Text,
                                    GateWay = txtGateWay.Text
                                },
                                User = username,
                                Pwd = pwd,
                                Mac = mac
                            };
                            var sendJson = JSON_Flag + JsonConvert.SerializeObject(command) + JSON_Flag;
                            var receiveData = await udpSocketDeviceManager.SendWaitRecv(Encoding.UTF8.GetBytes(sendJson), TimeSpan.FromSeconds(1));
                            ACKCmd result = JsonConvert.DeserializeObject<ACKCmd>(Encoding.UTF8.GetString(receiveData, 0, receiveData.Length).Replace(JSON_Flag, ""));

                            switch (result.Err)
                            {
                                // A successful set is followed by a RESET command for the same
                                // MAC; its reply uses the same error mapping.
                                case 0:
                                    var resetCommand = new CommonCmd()
                                    {
                                        Ver = "1.0",
                                        Msg = "CONTROL",
                                        ParamType = "JSON",
                                        Cmd = "RESET",
                                        User = username,
                                        Pwd = pwd,
                                        Mac = mac
                                    };
                                    var resetJson = JSON_Flag + JsonConvert.SerializeObject(resetCommand) + JSON_Flag;
                                    var resetReceiveData = await udpSocketDeviceManager.SendWaitRecv(Encoding.UTF8.GetBytes(resetJson), TimeSpan.FromSeconds(1));
                                    ACKCmd resetResult = JsonConvert.DeserializeObject<ACKCmd>(Encoding.UTF8.GetString(resetReceiveData, 0, resetReceiveData.Length).Replace(JSON_Flag, ""));
                                    switch (resetResult.Err)
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_MSGInvalid"));
                                            break;
                                        case 2:
                                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_TYPEInvalid"));
                                            break;
                                        case 3:
                                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_CMDInvalid"));
                                            break;
                                        case 4:
                                            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                                            {
                                                frmLogin frmLogin = new frmLogin();

                                                frmLogin.ShowDialog();
                                            }
                                            break;
                                        case 5:
                                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_ParamErr"));
                                            break;
                                        case 6:
                                            MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));
                                            break;
                                    }
                                    break;
                                case 1:
                                    MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_MSGInvalid"));
                                    break;
                                case 2:
                                    MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_TYPEInvalid"));
                                    break;
                                case 3:
                                    MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_CMDInvalid"));
                                    break;
                                case 4:
                                    if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Hint_PswdErr")))
                                    {
                                        frmLogin frmLogin = new frmLogin();

                                        frmLogin.ShowDialog();
                                    }
                                    break;
                                case 5:
                                    MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_ParamErr"));
                                    break;
                                case 6:
                                    MyMessageBox.Show(languageManager.AllLangFun("lang_Hint_OtherErr"));
                                    break;
                            }

                        }



                    }
                    btnSet.Enabled = true;
                }
                catch (Exception ex)
                {
                    // The Chinese message appears only for this English exception text while
                    // Chinese is on; every failure is logged and the button re-enabled.
                    if (ex.Message.Contains("An invalid IP address was specified") && zhFlag)
                    {
                        MessageBox.Show("指定了无效的IP地址。");
                    }
                    serilogWrapper.Error("btnSet_Click:", ex,"DefaultError");
                    btnSet.Enabled = true;
                }




            }


        }

        private void toStripMChoicNet_DropDownOpening(object sender, EventArgs e)
        {
            netWorkQuery();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            chromeBrowser.ShowDevTools();
        }

        protected override void WndProc(ref Message m)
        {
            // On WM_MOVE the browser gets focus again.
            if (m.Msg == 0x0003) // WM_MOVE = 0x0003
            {
                chromeBrowser?.Focus();
            }
            base.WndProc(ref m);
        }

        private void 升级ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The device's IP and MAC, and the mask only when the static type is chosen, go into
            // static fields before the dialog is built; an empty mask is passed otherwise.
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Upgrade_Hint")))
            {
                var currentIndex = dgv_devices.CurrentRow.Index;
                var deviceIp = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
                var mac= dgv_devices.Rows[currentIndex].Cells["MacAddr"].Value.ToString();
                FwUpForm.FwIP = deviceIp;
                FwUpForm.FwMac =mac;
                if (cmbIpType.SelectedIndex==0)
                {
                    FwUpForm.Submask = txtMask.Text;
                }
                else
                {
                    FwUpForm.Submask ="";
                }
     
                FwUpForm frm = new FwUpForm();
                frm.ShowDialog();
            }
        }

        private void 网页升级ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Upgrade_Hint")))
            {
                var currentIndex = dgv_devices.CurrentRow.Index;
                var deviceIp = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
                var mac = dgv_devices.Rows[currentIndex].Cells["MacAddr"].Value.ToString();
                // DBNull cells give empty text here; the web address and flag are passed through
                // CommanMethod's static fields.
                var User_Web_Addr = dgv_devices.Rows[currentIndex].Cells["User_Web_Addr"].Value.ToString();
                var Flag = dgv_devices.Rows[currentIndex].Cells["Flag"].Value.ToString();
                WebUpForm.FwIP = deviceIp;
                WebUpForm.FwMac = mac;
                if (cmbIpType.SelectedIndex == 0)
                {
                    WebUpForm.Submask = txtMask.Text;
                }
                else
                {
                    WebUpForm.Submask = "";
                }
                CommanMethod.User_Web_Add = User_Web_Addr;
                CommanMethod.Flag= Flag;
                WebUpForm frm = new WebUpForm();
                frm.ShowDialog();
            }
        }

        private void 参数升级ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dgv_devices.CurrentRow == null)
            {
                return;
            }
            if (DialogResult.OK == MyMessageBox.Show(this, languageManager.AllLangFun("lang_Upgrade_Hint")))
            {
                var currentIndex = dgv_devices.CurrentRow.Index;
                var deviceIp = dgv_devices.Rows[currentIndex].Cells["deviceIP"].Value.ToString();
                var mac = dgv_devices.Rows[currentIndex].Cells["MacAddr"].Value.ToString();
                // Same hand-off as the web upgrade, but with the parameter address and
                // ParamUpForm.
                var User_Para_Addr = dgv_devices.Rows[currentIndex].Cells["User_Para_Addr"].Value.ToString();
                var Flag = dgv_devices.Rows[currentIndex].Cells["Flag"].Value.ToString();
                ParamUpForm.FwIP = deviceIp;
                ParamUpForm.FwMac = mac;
                if (cmbIpType.SelectedIndex == 0)
                {
                    ParamUpForm.Submask = txtMask.Text;
                }
                else
                {
                    ParamUpForm.Submask = "";
                }
                CommanMethod.User_Para_Add = User_Para_Addr;
                CommanMethod.Flag = Flag;
                ParamUpForm frm = new ParamUpForm();
                frm.ShowDialog();
            }
        }
    }

}
