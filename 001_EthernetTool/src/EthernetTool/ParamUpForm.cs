/*
 * Packs a chosen "user_para" parameter folder into one binary image and pushes it to a device over
 * UDP, using a BOOTP-then-TFTP style exchange. The upgrade click builds the image: a 4096-byte
 * JSON header plus payload, encrypted, with the flag bytes in front. It then opens the sockets,
 * broadcasts a MAC-addressed discovery packet and starts a polling thread. That thread marshals
 * every poll onto the UI thread, where BOOTP requests get a reply, a read request starts block 1,
 * and each ACK sends the next block. A WinForms timer turns silence into retransmits of the
 * current block, or into a timeout failure.
 */
using EthernetTool.Commn;
using EthernetTool.Language;
using EthernetTool.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace EthernetTool
{
    /// <summary>
    /// The receive thread only checks IsHandleCreated and touches everything else inside
    /// BeginInvoke, so the upgrade fields below are read and written on the UI thread alone.
    /// </summary>
    public class ParamUpForm : Form
    {
        #region 字段

        /// <summary>
        /// Filled in a fixed order that the code indexes by position: [0] is bound to port 9 and
        /// sends the discovery broadcast, [1] to port 67 and sends the BOOTP reply, and [2] to port
        /// 40300, which both sends data blocks and receives their ACKs.
        /// </summary>
        private List<UdpClient> udpClients = new List<UdpClient>();
        /// <summary>
        /// [0] listens on port 67 on all interfaces for BOOTP requests; [1] listens on port 69 on
        /// the chosen local IP for the file read request.
        /// </summary>
        private List<UdpClient> udpRcvClients = new List<UdpClient>();

        /// <summary>
        /// 存储的总数据
        /// </summary>
        private byte[] binData;
        //当前步骤的重发次数
        private int Recount;
        //当前升级步骤
        private int NowNum = 0;
        //升级是否完成
        private bool UpgradeIsEnd = false;

        private Thread udpFwReciveThread;
        /// <summary>
        /// Each Receive overwrites this with the sender's address and port, and the filters then
        /// check it.
        /// </summary>
        private IPEndPoint ipEndPointReceive;

        /// <summary>
        /// 设备ip
        /// </summary>
        public static string FwIP = "";
        /// <summary>
        /// 设备mac
        /// </summary>
        public static string FwMac = "";
        public static string Submask = "";

        /// <summary>
        /// Text of the first four bytes of binData; a BOOTP request gets a reply only if its
        /// 64-byte mark field equals this.
        /// </summary>
        private string strFwMark;

        string BroadcastIP = "255.255.255.255";

        int SumNum = 0;

        /// <summary>
        /// Snapshot of the target IP, the target MAC and the local IP, taken at upgrade start, so
        /// later edits to the text boxes do not affect a running transfer.
        /// </summary>
        string ReIP = null;
        string ReMac = null;
        string ReSvrIP = null;

        /// <summary>
        /// Port 9 carries the discovery broadcast, 67 and 68 are the BOOTP server and client ports,
        /// 69 receives the read request, and 13633 is the device port both for sending and for
        /// receiving blocks.
        /// </summary>
        private const int discard = 9;
        private const int bootps = 67;
        private const int bootpc = 68;
        private const int tftpPort = 69;
        private const int tftpSendPort = 13633;

        /// <summary>
        /// The device's read request must name exactly this file in this mode, or it is ignored.
        /// </summary>
        private const string octet = "octet";
        private const string SourceFlie = "firmware.bin";


        //国际化
        private LanguageManager languageManager = new LanguageManager();
        #endregion 字段

        public ParamUpForm()
        {
            InitializeComponent();
        }

        #region 界面

        /// <summary>
        /// Accepts a folder only if its last path segment is "user_para" and it has exactly one
        /// subdirectory whose full path contains "para_file"; it then stores the path in config and
        /// shows it.
        /// </summary>
        private void btnFw_Click(object sender, EventArgs e)
        {
            try
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
                {
                    Description =languageManager.AllLangFun("lang_msg_SelectFolder"),
                    SelectedPath = txtFw.Text
                };
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    if (Path.GetFileName(folderBrowserDialog.SelectedPath)!= "user_para")
                    {
                        MessageBox.Show(string.Format(languageManager.AllLangFun("lang_msg_selectUserFile"), "user_para"));
                        return;
                    }
                    // The Contains test runs on each subdirectory's full path, not on the last
                    // segment alone.
                    var dirs = Directory.GetDirectories(folderBrowserDialog.SelectedPath);
                    bool containsUserFile = false;
                    foreach (string dir in dirs)
                    {
                        if (dir.Contains("para_file"))
                        {
                            containsUserFile = true;
                        }
                    }
                    if (!containsUserFile)
                    {
                        MessageBox.Show(string.Format(languageManager.AllLangFun("lang_msg_NotContainsUserFile"), "para_file"));
                        return;
                    }
                    // Runs after the para_file check, so a folder holding para_file plus any other
                    // subdirectory is still rejected.
                    if (dirs.Length>1)
                    {
                        MessageBox.Show(string.Format(languageManager.AllLangFun("lang_msg_DeleteOtherFile"), "para_file")); 
                        return;
                    }

                    // The save is started without awaiting it; the text box is updated whether or
                    // not the save finishes.
                    MainForm.configHelper.SaveParamPathConfigAsync(folderBrowserDialog.SelectedPath);
                    txtFw.Text = folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception exception)
            {
                MyMessageBox.Show(this,"打开文件出错！"+exception.Message);
            }
        }

        /// <summary>
        /// 修改界面语言
        /// </summary>
        private void UIlanguageChange()
        {
            //修改界面语言
            this.Text = languageManager.AllLangFun("lang_commParamUP");
            gpGoalChoice.Text = languageManager.AllLangFun("lang_gpGoalChoice");
            lblDesIPAddr.Text = languageManager.AllLangFun("lang_lblDesIPAddr");
            lblDesMACAddr.Text = languageManager.AllLangFun("lang_lblDesMACAddr");
            lblLocalIPAddr.Text = languageManager.AllLangFun("lang_lblLocalIPAddr");
            grpFwChoice.Text = languageManager.AllLangFun("lang_grpFwChoice");
            btnFwUp.Text = languageManager.AllLangFun("lang_commParamUP");
            btnExit.Text = languageManager.AllLangFun("lang_btnExit");
            label1.Text = languageManager.AllLangFun("lang_Upgrade_Hint");
        }


        /// <summary>
        /// Applies the localized texts, prefills the target fields from the static FwIP/FwMac,
        /// lists the local IPv4 addresses and restores the last saved folder, or an empty string if
        /// the config or its path is null.
        /// </summary>
        private void ParamUpForm_Load(object sender, EventArgs e)
        {
            //修改界面语言
            UIlanguageChange();
            txtDesIPAddr.Text = FwIP;
            txtDesMACAddr.Text = FwMac;
            SelectAllIp4();
            // Placeholder endpoint that Receive replaces with each sender's address.
            ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);
            txtFw.Text = MainForm.configHelper.GetConfigCoreAsync().Result?.ParamPath??"";
        }
        /// <summary>
        /// Rebuilds the local IPv4 list and preselects an address that judge2IP pairs with FwIP; if
        /// several match, the last one wins, and if none match, index 0 is used.
        /// </summary>
        private void SelectAllIp4()
        {
            cmbLocalIPAddr.Items.Clear();
            IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());
            if (addressList.Length == 0)
                return;
            int iSelect = 0;
            foreach (IPAddress ip in addressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    cmbLocalIPAddr.Items.Add(ip.ToString());
                    if (DataTypeConversion.judge2IP(FwIP, ip.ToString()))
                        iSelect = cmbLocalIPAddr.FindString(ip.ToString());
                }
            }
            if (cmbLocalIPAddr.Items.Count > 0)
                cmbLocalIPAddr.SelectedIndex = iSelect;
        }

        private void cmbLocalIPAddr_DropDown(object sender, EventArgs e)
        {
            SelectAllIp4();
        }

        /// <summary>
        /// Full start sequence: release old sockets, check the inputs, pack and read the image,
        /// enforce the size limit, build binData, bind sockets, send discovery, then make sure the
        /// receive thread is running. Any exception lands in the catch, which restores the buttons.
        /// </summary>
        private void btnFwUp_Click(object sender, EventArgs e)
        {
            try
            {
                // The old sockets are closed first so that ports 9, 67, 69 and 40300 can be bound
                // again below.
                for (int i = 0; i < udpClients.Count; i++)
                {
                    udpClients[i].Close();
                }
                udpClients.Clear();
                for (int i = 0; i < udpRcvClients.Count; i++)
                {
                    udpRcvClients[i].Close();
                }
                udpRcvClients.Clear();

                UpgradeIsEnd = false;
                ReIP = txtDesIPAddr.Text;
                ReMac = txtDesMACAddr.Text;
                ReSvrIP = cmbLocalIPAddr.Text;
                string lcPath;
                if (ReIP == "" || ReMac == "" || ReSvrIP == "")
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_nullIPorMAC"));
                    return;
                }
                if (txtFw.Text == "")
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_selectBin"));
                    return;
                }
                if (!DataTypeConversion.judge2IP(ReIP, ReSvrIP))
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_IPnoNET"));
                    return;
                }
                lcPath = txtFw.Text;

                if (!Directory.Exists(lcPath))
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_FolderNotExist"));
                    return;
                }

                btnExit.Enabled = false;
                btnFwUp.Enabled = false;
                UpgradeIsEnd = false;

                NowNum = 0;
                // -1 keeps the timer in failure mode until the device's read request resets it to
                // 0.
                Recount = -1;
                progressFwUp.Value = 1;
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_binCompiling");
                if (CommanMethod.User_Para_Add == ""|| CommanMethod.Flag=="")
                {
                    btnExit.Enabled = true;
                    btnFwUp.Enabled = true;
                    tmr_TmrOut.Enabled = false;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                    MessageBox.Show("Search for a device returns User_Para_Add or flag is empty!");
                    return;
                }

                // Mode 2 is passed to the packer; the packed result is then read back from 123.bin
                // under EXE_BASE_PATH.
                if (!CommanMethod.fsToBin(lcPath,2))
                {
                    btnExit.Enabled = true;
                    btnFwUp.Enabled = true;
                    tmr_TmrOut.Enabled = false;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_binFailed"));
                    return;
                }

                progressFwUp.Value = 2;
                FileStream fileStream = new FileStream(CommanMethod.EXE_BASE_PATH + "123.bin", FileMode.Open, FileAccess.Read);
                BinaryReader binaryReader = new BinaryReader(fileStream);
                byte[] fwBytes = binaryReader.ReadBytes((int)fileStream.Length);
                binaryReader.Close();
               // If the config result is null, paraLimit is null, and the lifted comparison below
               // is false, so no size limit applies.
               var paraLimit = MainForm.configHelper.GetConfigCoreAsync().Result?.SizeLimit.ParamMax;
                if (fwBytes.Length > paraLimit)
                {
                    btnExit.Enabled = true;
                    btnFwUp.Enabled = true;
                    tmr_TmrOut.Enabled = false;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_PARAM_SIZE_LIMIT"));
                    return;
                }
                // Offset 4096 matches where the payload is placed in data; Firmware_Type 2 goes
                // with the mode 2 used in packing.
                BinJson binJson = new BinJson
                {
                    Len = fwBytes.Length,
                    Crc = DataTypeConversion.CRCCheckBin(fwBytes),
                    Offset = 4096,
                    Flag = CommanMethod.Flag,
                    Image_Addr = CommanMethod.User_Para_Add,
                    Firmware_Type = 2
                };
                string jsonStr = JsonConvert.SerializeObject(binJson);
                byte[] jsonBytes = Encoding.Default.GetBytes(jsonStr);
                // For a 10000-byte image, data is 14096 bytes: the JSON at 0, zero padding up to
                // 4095, and the payload from 4096. A JSON string longer than 4096 bytes makes
                // Array.Copy throw, which reaches the catch.
                byte[] data = new byte[4096 + fwBytes.Length];
                Array.Copy(jsonBytes, 0, data, 0, jsonBytes.Length);
                Array.Copy(fwBytes, 0, data, 4096, fwBytes.Length);
                byte[] encodeData = DataTypeConversion.Encrypt(data);
                byte[] flagBytes = Encoding.Default.GetBytes(CommanMethod.Flag);
                binData = new byte[encodeData.Length + flagBytes.Length];

                Array.Copy(flagBytes, binData, flagBytes.Length);
                Array.Copy(encodeData, 0, binData, flagBytes.Length, encodeData.Length);

                // The list was just cleared, so both receive sockets are always created again
                // here; a port already in use throws into the catch.
                if (udpRcvClients.Count == 0)
                {
                    udpRcvClients.Add(new UdpClient(new IPEndPoint(IPAddress.Any, bootps)));//接受67
                    udpRcvClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), tftpPort)));//接受69
                }
 

                // Because the flag bytes lead binData, this mark comes from the start of the flag
                // text.
                byte[] fwMarkBytes = DataTypeConversion.subBytes(binData, 0, 4);
                strFwMark = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(fwMarkBytes), null);
                if (binData.Length % 512 == 0)
                    SumNum = binData.Length / 512;
                else
                    SumNum = binData.Length / 512 + 1;
                // Ten-second window for the device to answer; with Recount still -1, the first
                // tick ends the attempt as a timeout.
                tmr_TmrOut.Interval = 10000;
                tmr_TmrOut.Enabled = true;

                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), discard)));//发9
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), bootps)));//发67
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), 40300)));//发40300
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_searchUpDe");
                // Discovery packet of 30 bytes: six 0xAA bytes, then the parsed MAC bytes copied
                // at offsets 6, 12, 18 and 24, sent to the broadcast address on port 9.
                byte[] dstMacBytes = new byte[30];
                for (int i = 0; i < 6; i++)
                    dstMacBytes[i] = 0xAA;
                byte[] macBytes = DataTypeConversion.HexStringToByteArray(ReMac);
                for (int i = 1; i <= 4; i++)
                    macBytes.CopyTo(dstMacBytes, i * 6);
                udpClients[0].Send(dstMacBytes, dstMacBytes.Length, new IPEndPoint(IPAddress.Parse(BroadcastIP), discard));
                // One receive thread serves repeated upgrades; a new one is started only when none
                // exists or the previous one has ended.
                if (udpFwReciveThread == null || udpFwReciveThread.IsAlive == false)
                {
                    //判断之后窗口才关闭：BeginInvoke因句柄已销毁而抛出，线程随之结束
                    udpFwReciveThread = new Thread(() => { try { udpReceived(); } catch (InvalidOperationException) { } })
                    {
                        IsBackground = true
                    };

                    udpFwReciveThread.Start();
                }
            }
            catch (Exception ex)
            {
                MainForm.serilogWrapper.Error("btnFwUp_Click:", ex, "DefaultError");
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                btnExit.Enabled = true;
                btnFwUp.Enabled = true;
                tmr_TmrOut.Enabled = false;
            }
        }

        /// <summary>
        /// 发送固件数据
        /// </summary>
        /// <param name="num"></param>
        private void FwSendData(int num)
        {
            // Sends block num as a TFTP-style DATA packet (opcode 0,3, two block-number bytes, up
            // to 512 bytes of data), updates progress, and arms the 2-second retransmit timer;
            // both the ACK handler and the timer call it.
            try
            {
                NowNum = num;
                byte[] head = new byte[2];
                head[0] = 0;
                head[1] = 3;
                // Only byte 0 of each array is used, giving a big-endian block number: for
                // example, num 300 gives bytes 1 and 44.
                byte[] number = BitConverter.GetBytes(num / 256);
                byte[] number2 = BitConverter.GetBytes(num % 256);
                int len;
                // Block 1 reads binData[4..515] and block 3 reads [1028..1539]; the final block
                // takes whatever remains, which is zero bytes if the data after byte 4 is an exact
                // multiple of 512.
                int offset = (num - 1) * 512 + 4;
                if (offset + 512 > binData.Length)
                    len = binData.Length - offset;
                else
                    len = 512;
                byte[] bytes = new byte[len + 4];
                head.CopyTo(bytes, 0);
                bytes[2] = number[0];
                bytes[3] = number2[0];
                var data = DataTypeConversion.subBytes(binData, offset, len);
                data.CopyTo(bytes, 4);

                // A short block, including an empty one, is the last; for 1300 bytes of binData,
                // block 3 starts at 1028 and carries 272 bytes, so it ends the transfer.
                if (len < 512)
                {
                    UpgradeIsEnd = true;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpEnd") + "100%";
                    progressFwUp.Value = 100;
                }
                else
                {
                    // Progress is num over the whole 512-byte blocks in binData, truncated: with
                    // 5000 bytes, block 4 shows 4/9, about 44%.
                    double per = (double)num / (binData.Length / 512) * 100;
                    progressFwUp.Value = (int)per;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_Uping") +
                    per.ToString().Split('.')[0] + "%";
                }
                // Sent from the port 40300 socket, so the device's ACK comes back to the same
                // socket, udpClients[2].
                udpClients[2].Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Parse(ReIP), tftpSendPort));

                // Arming the timer here means every block sent, resends included, restarts a
                // 2-second wait for its ACK.
                tmr_TmrOut.Interval = 2000;
                tmr_TmrOut.Enabled = true;
            }
            catch
            {
                btnExit.Enabled = true;
                btnFwUp.Enabled = true;
                tmr_TmrOut.Enabled = false;
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                progressFwUp.Value = 0;
            }
        }

        /// <summary>
        /// Loops while the form handle exists, queueing one callback on the UI thread about every
        /// millisecond. Each callback polls Available, so it never blocks, and it reads at most one
        /// datagram, checking port 67 first, then 69, then 40300.
        /// </summary>
        private void udpReceived()
        {
            byte[] receive67Data = null;
            byte[] receive69Data = null;
            byte[] receive40300Data = null;
            bool IsSameFwMark = true;

            //窗口关闭后句柄销毁，接收线程随之结束
            while (IsHandleCreated)
            {
                Thread.Sleep(1);
                if (IsHandleCreated)
                {
                    this.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            // The count is zero before sockets are opened and after the form
                            // closes, so queued callbacks do nothing then.
                            if (udpClients.Count > 0)
                            {
                                IsSameFwMark = true;

                                //67接收
                                if (udpRcvClients[0].Available > 0)
                                {
                                    receive67Data = udpRcvClients[0].Receive(ref ipEndPointReceive);
                                    // A 300-byte datagram from port 68 with op 1, htype 1, hlen 6
                                    // and hops 0 matches the BOOTP request layout; anything else
                                    // is dropped.
                                    if (receive67Data.Length == 300 && ipEndPointReceive.Port == bootpc)
                                    {
                                        if (receive67Data[0] == 0x01 && receive67Data[1] == 0x01 && receive67Data[2] == 0x06 && receive67Data[3] == 0x00)
                                        {
                                            // Bytes 44 to 107 are the BOOTP server-name field,
                                            // which the device fills with its firmware mark.
                                            var byUpgradeFwMark = DataTypeConversion.subBytes(receive67Data, 44, 64);
                                            string fwMark = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(byUpgradeFwMark), null).Replace("\0", "");
                                            if (strFwMark != fwMark)
                                            {
                                                IsSameFwMark = false;
                                            }
                                            if (IsSameFwMark)
                                            {
                                                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_SendUpRequest");
                                                // The request is turned into a reply in place: op
                                                // becomes 2, the other fields are kept, and then the
                                                // assigned fields are written.
                                                receive67Data[0] = 0x02;
                                                receive67Data[1] = 0x01;
                                                receive67Data[2] = 0x06;
                                                receive67Data[3] = 0x00;
                                                DataTypeConversion.subBytes(receive67Data, 4, 4).CopyTo(receive67Data, 4);
                                                byte[] byFwIP = IPAddress.Parse(ReIP).GetAddressBytes();
                                                byte[] bySvrIP = IPAddress.Parse(ReSvrIP).GetAddressBytes();
                                                byte[] bySourceFlie = DataTypeConversion.HexStringToByteArray(DataTypeConversion.ConvertStringToHex(SourceFlie, null));


                                                // BOOTP offsets: 16 is the client address (the
                                                // target IP), 20 is the server address (the local
                                                // IP), 44 holds the echoed mark, and 108 holds the
                                                // boot file name the device will request.
                                                byFwIP.CopyTo(receive67Data, 16);
                                                bySvrIP.CopyTo(receive67Data, 20);
                                                byUpgradeFwMark.CopyTo(receive67Data, 44);
                                                bySourceFlie.CopyTo(receive67Data, 108);
                                                udpClients[1].Send(receive67Data, receive67Data.Length, new IPEndPoint(IPAddress.Parse(BroadcastIP), bootpc));

                                            }
                                        }
                                    }
                                }//69这里接收到数据
                                else if (udpRcvClients[1].Available > 0)
                                {
                                    // Accepted only if it is 21 bytes from ReIP port 13633: two
                                    // opcode bytes, a 13-byte file name ("firmware.bin" plus a
                                    // null), and a 6-byte mode ("octet" plus a null).
                                    receive69Data = udpRcvClients[1].Receive(ref ipEndPointReceive);
                                    if (receive69Data.Length == 21 && ipEndPointReceive.Port == tftpSendPort && ipEndPointReceive.Address.ToString() == ReIP)
                                    {
                                        if (receive69Data[0] == 0 || receive69Data[0] == 1)
                                        {
                                            var fileNameBytes = DataTypeConversion.subBytes(receive69Data, 2, 13);
                                            string fileName = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(fileNameBytes), null).Replace("\0", "");
                                            if (SourceFlie == fileName)
                                            {
                                                var modeBytes = DataTypeConversion.subBytes(receive69Data, 15, 6);
                                                string mode = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(modeBytes), null).Replace("\0", "");
                                                if (octet == mode)
                                                {
                                                    // The discovery timeout is stopped and retries are
                                                    // enabled, then block 1 is sent.
                                                    tmr_TmrOut.Enabled = false;
                                                    Recount = 0;
                                                    FwSendData(1);
                                                }
                                            }
                                        }
                                    }
                                }//40300这里接收到数据
                                else if (udpClients[2].Available > 0)
                                {
                                    // An ACK is 4 bytes from ReIP port 13633: opcode 0,4 followed
                                    // by a big-endian block number.
                                    receive40300Data = udpClients[2].Receive(ref ipEndPointReceive);
                                    if (receive40300Data.Length == 4 && ipEndPointReceive.Port == tftpSendPort && ipEndPointReceive.Address.ToString() == ReIP)
                                    {
                                        // The timer is stopped before the opcode check; the
                                        // branches below restart it, either through FwSendData or
                                        // directly.
                                        tmr_TmrOut.Enabled = false;
                                        if (receive40300Data[0] == 0 && receive40300Data[1] == 4)
                                        {
                                            // For example, bytes 1 and 44 give block 300.
                                            int num = receive40300Data[2] * 256 + receive40300Data[3];
                                            if (UpgradeIsEnd)
                                            {
                                                //之前块的重复应答：最后一块尚未应答，继续等待
                                                if (num != NowNum)
                                                {
                                                    tmr_TmrOut.Enabled = true;
                                                    return;
                                                }
                                                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpSuccess");
                                                btnFwUp.Enabled = true;
                                                btnExit.Enabled = true;
                                            }
                                            else
                                            {
                                                // Every ACK is answered with the block after the one
                                                // it names, so an ACK repeated for an earlier block
                                                // resends the block that follows it.
                                                Recount = 0;
                                                FwSendData(num + 1);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Any exception in a callback, such as a malformed packet or a failed
                            // send, ends the upgrade and restores the controls.
                            btnExit.Enabled = true;
                            btnFwUp.Enabled = true;
                            tmr_TmrOut.Enabled = false;
                            progressFwUp.Value = 0;
                            lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                        }
                    }));
                }
            }
        }
        #endregion

        private void ParamUpForm_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closing the sockets here makes the queued callbacks skip work, and the destroyed handle
        /// ends the receive loop.
        /// </summary>
        private void ParamUpForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            for (int i = 0; i < udpRcvClients.Count; i++)
            {
                udpRcvClients[i].Close();
            }
            udpRcvClients.Clear();
            for (int i = 0; i < udpClients.Count; i++)
            {
                udpClients[i].Close();
            }
            udpClients.Clear();
        }

        /// <summary>
        /// Fires 10 s after discovery or 2 s after a block is sent. While Recount is 0 to 8, it
        /// resends NowNum and counts up; at 9, or at -1, it reports a timeout.
        /// </summary>
        private void tmr_TmrOut_Tick(object sender, EventArgs e)
        {
            // With Recount starting at 0, ticks 1 to 9 resend the block and the tenth tick fails,
            // unless an ACK resets the count first.
            if (Recount >= 0 && Recount < 9)
            {
                Recount++;
                FwSendData(NowNum);
            }
            else
            {
                btnExit.Enabled = true;
                btnFwUp.Enabled = true;
                tmr_TmrOut.Enabled = false;
                progressFwUp.Value = 0;
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpTimeout");
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region 设计器

        /// <summary>
        /// Designer-managed controls; the timer is registered in components, so Dispose releases
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private GroupBox gpGoalChoice;
        private ComboBox cmbLocalIPAddr;
        private Label lblLocalIPAddr;
        private TextBox txtDesMACAddr;
        private Label lblDesMACAddr;
        private TextBox txtDesIPAddr;
        private Label lblDesIPAddr;
        private GroupBox grpFwChoice;
        private Button btnFwFileSelect;
        private TextBox txtFw;
        private Button btnFwUp;
        private Button btnExit;
        private ProgressBar progressFwUp;
        private System.Windows.Forms.Timer tmr_TmrOut;
        private Label lblFwDescript;
        private Label label1;

        /// <summary>
        /// Disposes the designer component container, then runs the base Form disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires the event handlers; the displayed texts are
        /// replaced by UIlanguageChange when the form loads.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParamUpForm));
            this.gpGoalChoice = new GroupBox();
            this.cmbLocalIPAddr = new ComboBox();
            this.lblLocalIPAddr = new Label();
            this.txtDesMACAddr = new TextBox();
            this.lblDesMACAddr = new Label();
            this.txtDesIPAddr = new TextBox();
            this.lblDesIPAddr = new Label();
            this.grpFwChoice = new GroupBox();
            this.btnFwFileSelect = new Button();
            this.txtFw = new TextBox();
            this.btnFwUp = new Button();
            this.btnExit = new Button();
            this.progressFwUp = new ProgressBar();
            this.tmr_TmrOut = new System.Windows.Forms.Timer(this.components);
            this.lblFwDescript = new Label();
            this.label1 = new Label();
            this.gpGoalChoice.SuspendLayout();
            this.grpFwChoice.SuspendLayout();
            this.SuspendLayout();
            // 
            // gpGoalChoice
            // 
            this.gpGoalChoice.Controls.Add(this.cmbLocalIPAddr);
            this.gpGoalChoice.Controls.Add(this.lblLocalIPAddr);
            this.gpGoalChoice.Controls.Add(this.txtDesMACAddr);
            this.gpGoalChoice.Controls.Add(this.lblDesMACAddr);
            this.gpGoalChoice.Controls.Add(this.txtDesIPAddr);
            this.gpGoalChoice.Controls.Add(this.lblDesIPAddr);
            this.gpGoalChoice.Location = new System.Drawing.Point(12, 61);
            this.gpGoalChoice.Margin = new Padding(2, 3, 2, 3);
            this.gpGoalChoice.Name = "gpGoalChoice";
            this.gpGoalChoice.Padding = new Padding(2, 3, 2, 3);
            this.gpGoalChoice.Size = new System.Drawing.Size(372, 109);
            this.gpGoalChoice.TabIndex = 0;
            this.gpGoalChoice.TabStop = false;
            this.gpGoalChoice.Text = "目标选择";
            // 
            // cmbLocalIPAddr
            // 
            this.cmbLocalIPAddr.FormattingEnabled = true;
            this.cmbLocalIPAddr.Location = new System.Drawing.Point(142, 73);
            this.cmbLocalIPAddr.Margin = new Padding(2, 3, 2, 3);
            this.cmbLocalIPAddr.Name = "cmbLocalIPAddr";
            this.cmbLocalIPAddr.Size = new System.Drawing.Size(196, 20);
            this.cmbLocalIPAddr.TabIndex = 5;
            this.cmbLocalIPAddr.DropDown += new EventHandler(this.cmbLocalIPAddr_DropDown);
            // 
            // lblLocalIPAddr
            // 
            this.lblLocalIPAddr.AutoSize = true;
            this.lblLocalIPAddr.Location = new System.Drawing.Point(25, 75);
            this.lblLocalIPAddr.Margin = new Padding(2, 0, 2, 0);
            this.lblLocalIPAddr.Name = "lblLocalIPAddr";
            this.lblLocalIPAddr.Size = new System.Drawing.Size(77, 12);
            this.lblLocalIPAddr.TabIndex = 4;
            this.lblLocalIPAddr.Text = "本地IP地址：";
            // 
            // txtDesMACAddr
            // 
            this.txtDesMACAddr.Location = new System.Drawing.Point(142, 46);
            this.txtDesMACAddr.Margin = new Padding(2, 3, 2, 3);
            this.txtDesMACAddr.Name = "txtDesMACAddr";
            this.txtDesMACAddr.Size = new System.Drawing.Size(196, 21);
            this.txtDesMACAddr.TabIndex = 3;
            // 
            // lblDesMACAddr
            // 
            this.lblDesMACAddr.AutoSize = true;
            this.lblDesMACAddr.Location = new System.Drawing.Point(25, 49);
            this.lblDesMACAddr.Margin = new Padding(2, 0, 2, 0);
            this.lblDesMACAddr.Name = "lblDesMACAddr";
            this.lblDesMACAddr.Size = new System.Drawing.Size(83, 12);
            this.lblDesMACAddr.TabIndex = 2;
            this.lblDesMACAddr.Text = "目标MAC地址：";
            // 
            // txtDesIPAddr
            // 
            this.txtDesIPAddr.Location = new System.Drawing.Point(142, 18);
            this.txtDesIPAddr.Margin = new Padding(2, 3, 2, 3);
            this.txtDesIPAddr.Name = "txtDesIPAddr";
            this.txtDesIPAddr.Size = new System.Drawing.Size(196, 21);
            this.txtDesIPAddr.TabIndex = 1;
            // 
            // lblDesIPAddr
            // 
            this.lblDesIPAddr.AutoSize = true;
            this.lblDesIPAddr.Location = new System.Drawing.Point(25, 21);
            this.lblDesIPAddr.Margin = new Padding(2, 0, 2, 0);
            this.lblDesIPAddr.Name = "lblDesIPAddr";
            this.lblDesIPAddr.Size = new System.Drawing.Size(77, 12);
            this.lblDesIPAddr.TabIndex = 0;
            this.lblDesIPAddr.Text = "目标IP地址：";
            // 
            // grpFwChoice
            // 
            this.grpFwChoice.Controls.Add(this.btnFwFileSelect);
            this.grpFwChoice.Controls.Add(this.txtFw);
            this.grpFwChoice.Location = new System.Drawing.Point(12, 178);
            this.grpFwChoice.Margin = new Padding(2, 3, 2, 3);
            this.grpFwChoice.Name = "grpFwChoice";
            this.grpFwChoice.Padding = new Padding(2, 3, 2, 3);
            this.grpFwChoice.Size = new System.Drawing.Size(372, 71);
            this.grpFwChoice.TabIndex = 1;
            this.grpFwChoice.TabStop = false;
            this.grpFwChoice.Text = "文件选择";
            // 
            // btnFwFileSelect
            // 
            this.btnFwFileSelect.Location = new System.Drawing.Point(312, 31);
            this.btnFwFileSelect.Margin = new Padding(2, 3, 2, 3);
            this.btnFwFileSelect.Name = "btnFwFileSelect";
            this.btnFwFileSelect.Size = new System.Drawing.Size(37, 23);
            this.btnFwFileSelect.TabIndex = 1;
            this.btnFwFileSelect.Text = "...";
            this.btnFwFileSelect.UseVisualStyleBackColor = true;
            this.btnFwFileSelect.Click += new EventHandler(this.btnFw_Click);
            // 
            // txtFw
            // 
            this.txtFw.Location = new System.Drawing.Point(7, 33);
            this.txtFw.Margin = new Padding(2, 3, 2, 3);
            this.txtFw.Name = "txtFw";
            this.txtFw.Size = new System.Drawing.Size(298, 21);
            this.txtFw.TabIndex = 0;
            // 
            // btnFwUp
            // 
            this.btnFwUp.Location = new System.Drawing.Point(12, 263);
            this.btnFwUp.Margin = new Padding(2, 3, 2, 3);
            this.btnFwUp.Name = "btnFwUp";
            this.btnFwUp.Size = new System.Drawing.Size(90, 31);
            this.btnFwUp.TabIndex = 2;
            this.btnFwUp.Text = "升级";
            this.btnFwUp.UseVisualStyleBackColor = true;
            this.btnFwUp.Click += new EventHandler(this.btnFwUp_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(294, 263);
            this.btnExit.Margin = new Padding(2, 3, 2, 3);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(90, 31);
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = "退出";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new EventHandler(this.btnExit_Click);
            // 
            // progressFwUp
            // 
            this.progressFwUp.Dock = DockStyle.Bottom;
            this.progressFwUp.ImeMode = ImeMode.NoControl;
            this.progressFwUp.Location = new System.Drawing.Point(0, 334);
            this.progressFwUp.Margin = new Padding(2, 3, 2, 3);
            this.progressFwUp.Name = "progressFwUp";
            this.progressFwUp.Size = new System.Drawing.Size(395, 23);
            this.progressFwUp.TabIndex = 4;
            // 
            // tmr_TmrOut
            // 
            this.tmr_TmrOut.Interval = 10000;
            this.tmr_TmrOut.Tick += new EventHandler(this.tmr_TmrOut_Tick);
            // 
            // lblFwDescript
            // 
            this.lblFwDescript.AutoSize = true;
            this.lblFwDescript.Location = new System.Drawing.Point(12, 316);
            this.lblFwDescript.Name = "lblFwDescript";
            this.lblFwDescript.Size = new System.Drawing.Size(0, 12);
            this.lblFwDescript.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Blue;
            this.label1.Location = new System.Drawing.Point(19, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(233, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "请先关闭杀毒软件和防火墙，再进行升级！";
            // 
            // ParamUpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(395, 357);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblFwDescript);
            this.Controls.Add(this.progressFwUp);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnFwUp);
            this.Controls.Add(this.grpFwChoice);
            this.Controls.Add(this.gpGoalChoice);
            this.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParamUpForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "固件升级";
            this.FormClosed += new FormClosedEventHandler(this.ParamUpForm_FormClosed);
            this.Load += new EventHandler(this.ParamUpForm_Load);
            this.SizeChanged += new EventHandler(this.ParamUpForm_SizeChanged);
            this.gpGoalChoice.ResumeLayout(false);
            this.gpGoalChoice.PerformLayout();
            this.grpFwChoice.ResumeLayout(false);
            this.grpFwChoice.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
