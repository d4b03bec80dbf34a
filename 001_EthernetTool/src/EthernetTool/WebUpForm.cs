/*
 * Builds an encrypted web-page image from a chosen folder and serves it to one device on the LAN
 * over BOOTP and a TFTP-style exchange. btnFwUp_Click validates input, packs the image into
 * binData, opens the sockets, broadcasts a discovery packet and starts one background thread. That
 * thread keeps queuing polls onto the UI thread through BeginInvoke, so socket reads, replies,
 * block sends and control updates all happen on the UI thread. The device's BOOTP request gets a
 * reply naming firmware.bin, its read request starts block 1, and each acknowledgement sends the
 * next block. tmr_TmrOut drives both the discovery timeout and block retransmission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EthernetTool.Commn;
using EthernetTool.Language;
using EthernetTool.Models;
using Newtonsoft.Json;


namespace EthernetTool
{
    public partial class WebUpForm : Form
    {
        /// <summary>
        /// Upload payload: the Flag text bytes followed by the encrypted header-plus-image;
        /// FwSendData skips its first 4 bytes and slices the rest into 512-byte blocks.
        /// </summary>
        private byte[] binData;
        /// <summary>
        /// Retry state: -1 while waiting for the device's first request, so a timer tick fails at
        /// once; 0 to 9 while blocks are being sent, raised once per retransmission.
        /// </summary>
        private int Recount;
        /// <summary>
        /// Block number last passed to FwSendData; the timer resends it and the final
        /// acknowledgement is matched against it.
        /// </summary>
        private int NowNum;
        /// <summary>
        /// Set when the short final block has been sent, so the next matching acknowledgement ends
        /// the upgrade instead of requesting another block.
        /// </summary>
        private bool UpgradeIsEnd;

        /// <summary>
        /// Created once and reused while still alive; it ends after the form's handle is gone.
        /// </summary>
        private Thread udpFwReciveThread;

        /// <summary>
        /// Device address and MAC shown when the form loads; FwIP also picks the default local
        /// address in SelectAllIp4.
        /// </summary>
        public static string FwIP = "";
        public static string FwMac = "";
        public static string Submask = "";

        /// <summary>
        /// Send sockets by index: 0 is bound to ReSvrIP:9 for the discovery broadcast, 1 to
        /// ReSvrIP:67 for BOOTP replies, 2 to ReSvrIP:40300 for data blocks and acknowledgements.
        /// </summary>
        List<UdpClient> udpClients = new List<UdpClient>();
        /// <summary>
        /// Receive sockets by index: 0 on any address at port 67 for BOOTP requests, 1 on
        /// ReSvrIP:69 for the read request.
        /// </summary>
        List<UdpClient> udpRcvClients = new List<UdpClient>();

        /// <summary>
        /// Shared by every Receive call, which overwrites it with the sender of the latest
        /// datagram; the checks below read its port and address.
        /// </summary>
        IPEndPoint ipEndPointReceive;

        private LanguageManager languageManager = new LanguageManager();

        public WebUpForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 默认网页路径浏览按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFw_Click(object sender, EventArgs e)
        {
            // The chosen folder must be named user_web and hold exactly one subdirectory whose
            // path contains web_file; otherwise a message is shown and nothing is saved.
            try
            {
                FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog
                {
                    Description = languageManager.AllLangFun("lang_msg_SelectFolder"),
                    SelectedPath = txtFw.Text
                };
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    if (Path.GetFileName(folderBrowserDialog.SelectedPath) != "user_web")
                    {
                        MessageBox.Show(string.Format(languageManager.AllLangFun("lang_msg_selectUserFile"),
                            "user_web"));
                        return;
                    }

                    // Each entry is a full path, so the web_file test runs against the whole path
                    // text.
                    var directory = Directory.GetDirectories(folderBrowserDialog.SelectedPath);
                    var hasUserFile = false;
                    foreach (var dir in directory)
                    {
                        if (dir.Contains("web_file"))
                        {
                            hasUserFile = true;
                        }
                    }

                    if (!hasUserFile)
                    {
                        MessageBox.Show(string.Format(languageManager.AllLangFun("lang_msg_NotContainsUserFile"),
                            "web_file"));
                        return;
                    }

                    // Reached only when a web_file match exists, so more than one entry means
                    // extra folders beside it.
                    if (directory.Length > 1)
                    {
                        MessageBox.Show(string.Format(languageManager.AllLangFun("lang_msg_DeleteOtherFile"),
                            "web_file"));
                        return;
                    }

                    // The path is stored in the config and also put in txtFw, where the upload
                    // reads it.
                    MainForm.configHelper.SaveWebPathConfigAsync(folderBrowserDialog.SelectedPath);
                    txtFw.Text = folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.Show(this, "打开文件出错！" + ex.Message);
            }
            
        }

        private void UIlanguageChange()
        {
            Text = languageManager.AllLangFun("lang_commWebUP");
            gpGoalChoice.Text = languageManager.AllLangFun("lang_gpGoalChoice");
            lblDesIPAddr.Text = languageManager.AllLangFun("lang_lblDesIPAddr");
            lblDesMACAddr.Text = languageManager.AllLangFun("lang_lblDesMACAddr");
            lblLocalIPAddr.Text = languageManager.AllLangFun("lang_lblLocalIPAddr");
            grpFwChoice.Text = languageManager.AllLangFun("lang_grpFwChoice");
            btnFwUp.Text = languageManager.AllLangFun("lang_commWebUP");
            btnExit.Text = languageManager.AllLangFun("lang_btnExit");
            label1.Text= languageManager.AllLangFun("lang_Upgrade_Hint");
        }

        private void WebUpForm_Load(object sender, EventArgs e)
        {
            UIlanguageChange();

            txtDesIPAddr.Text = FwIP;
            txtDesMACAddr.Text = FwMac;

            SelectAllIp4();
            ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);

            // Blocks on the async config read; a missing config or WebPath leaves the box empty.
            txtFw.Text = MainForm.configHelper.GetConfigCoreAsync().Result?.WebPath??"";
        }

        private void SelectAllIp4()
        {
            cmbLocalIPAddr.Items.Clear();
            // Lists only IPv4 host addresses; the list is rebuilt on every drop-down so adapters
            // added later show up.
            IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
            if (ips.Length == 0)
                return;
            int i = 0;
            foreach (IPAddress item in ips)
            {
                if (item.AddressFamily == AddressFamily.InterNetwork)
                {
                    cmbLocalIPAddr.Items.Add(item.ToString());
                    // i is overwritten on every accepted address, so the last address that
                    // judge2IP accepts with FwIP is selected; if none is accepted, index 0 stays.
                    if (DataTypeConversion.judge2IP(FwIP, item.ToString())) i = cmbLocalIPAddr.FindString(item.ToString());
                }
            }

            if (cmbLocalIPAddr.Items.Count > 0)
                cmbLocalIPAddr.SelectedIndex = i;
        }

        private void cmbLocalIPAddr_DropDown(object sender, EventArgs e)
        {
            SelectAllIp4();
        }

        private void btnFwUp_Click(object sender, EventArgs e)
        {
            try
            {
                // Old sockets are closed first because the same local ports are bound again below,
                // and binding a port still held by an open socket throws.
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
                // All three addresses and a folder are required before anything is built or sent.
                if (ReIP == "" || ReMac == "" || ReSvrIP == "")
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_nullIPorMAC"));
                    return;
                }

                if (txtFw.Text == "")
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_selectFolder"));
                    return;
                }

                // The device IP and the chosen local IP must pass judge2IP, otherwise the upgrade
                // stops with the IPnoNET message.
                if (!DataTypeConversion.judge2IP(ReIP, ReSvrIP))
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_IPnoNET"));
                    return;
                }


                string co_filePath = txtFw.Text;
                if (!Directory.Exists(co_filePath))
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_FolderNotExist"));
                    return;
                }

                // Both buttons stay disabled until success, timeout or failure turns them back on.
                btnExit.Enabled = false;
                btnFwUp.Enabled = false;
                UpgradeIsEnd = false;
                NowNum = 0;
                // -1 marks the discovery phase, so the first tick of the 10-second timer ends the
                // attempt if no read request came.
                Recount = -1;
                progressFwUp.Value = 1;
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_binCompiling");

                // Flag and User_Web_Add must already be set because both go into the image header,
                // and Flag also prefixes binData.
                if (CommanMethod.User_Web_Add == "" || CommanMethod.Flag == "")
                {
                    btnExit.Enabled = true;
                    btnFwUp.Enabled = true;
                    tmr_TmrOut.Enabled = false;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                    MessageBox.Show("Search for a device returns User_Web_Add or flag is empty! ");
                    return;
                }

                // After this step the image is read from 123.bin under EXE_BASE_PATH.
                if (!CommanMethod.fsToBin(co_filePath, 1))
                {
                    btnExit.Enabled = true;
                    btnFwUp.Enabled = true;
                    tmr_TmrOut.Enabled = false;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_binFailed"));
                    return;
                }

                progressFwUp.Value = 2;
                FileStream fileStream =
                    new FileStream(CommanMethod.EXE_BASE_PATH + "123.bin", FileMode.Open, FileAccess.Read);
                BinaryReader binaryReader = new BinaryReader(fileStream);
                byte[] bin = binaryReader.ReadBytes((int) fileStream.Length);
                binaryReader.Close();
                // If the config or its size limit is null, the lifted comparison is false and no
                // size limit applies.
                if (bin.Length >  MainForm.configHelper.GetConfigCoreAsync().Result?.SizeLimit.WebMax)
                {
                    btnExit.Enabled = true;
                    btnFwUp.Enabled = true;
                    tmr_TmrOut.Enabled = false;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_WEB_SIZE_LIMIT"));
                    return;
                }

                // JSON header describing the image: byte length, CRC of the raw image, a data
                // offset of 4096, flag, target address and firmware type 1.
                string BinHead = JsonConvert.SerializeObject(new BinJson()
                {
                    Len = bin.Length,
                    Crc = DataTypeConversion.CRCCheckBin(bin),
                    Offset = 4096,
                    Flag = CommanMethod.Flag,
                    Image_Addr = CommanMethod.User_Web_Add,
                    Firmware_Type = 1
                });
                byte[] jsonBytes = Encoding.Default.GetBytes(BinHead);

                // Layout is the header at 0, zero padding, then the image at 4096; a header longer
                // than 4096 bytes would be overwritten by the image copy.
                byte[] data = new byte[4096 + bin.Length];
                Array.Copy(jsonBytes, 0, data, 0, jsonBytes.Length);
                Array.Copy(bin, 0, data, 4096, bin.Length);


                // The unencrypted Flag bytes go in front of the encrypted block; their first 4
                // bytes form the mark checked against the device.
                byte[] encryptionData = DataTypeConversion.Encrypt(data);

                byte[] flagBytes = Encoding.Default.GetBytes(CommanMethod.Flag);

                binData = new byte[encryptionData.Length + flagBytes.Length];

                Array.Copy(flagBytes, binData, flagBytes.Length);
                Array.Copy(encryptionData, 0, binData, flagBytes.Length, encryptionData.Length);

                // The receive sockets were cleared above, so this always runs and rebinds ports 67
                // and 69.
                if (udpRcvClients.Count == 0)
                {
                    udpRcvClients.Add(new UdpClient(new IPEndPoint(IPAddress.Any, bootps)));
                    udpRcvClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), tftpPort)));
                }

                // The first 4 bytes of binData as text; BOOTP requests whose server-name field
                // holds different text get no reply.
                byte[] FwMarkByte = DataTypeConversion.subBytes(binData, 0, 4);
                strFwMark = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(FwMarkByte));
                // Count of 512-byte pieces in binData, rounded up: 1025 bytes gives 2 + 1 = 3.
                if (binData.Length % 512 == 0)
                {
                    SumNum = binData.Length / 512;
                }
                else
                {
                    SumNum = binData.Length / 512 + 1;
                }

                // Discovery timeout: 10 s for the device's read request while Recount is -1.
                tmr_TmrOut.Interval = 10000;
                tmr_TmrOut.Enabled = true;

                // Order matters because the code elsewhere picks these sockets by index 0, 1 and
                // 2.
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), discard)));
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), bootps)));
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), 40300)));

                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_searchUpDe");

                //发送查询升级设备固件包
                byte[] tftpMesRq = new byte[30];
                // 30-byte discovery packet: six 0xAA bytes, then the target MAC copied four times
                // at offsets 6, 12, 18 and 24.
                for (int i = 0; i < 6; i++)
                {
                    tftpMesRq[i] = 0xaa;
                }

                // HexStringToByteArray must return 6 bytes here, since each copy fills one 6-byte
                // slot.
                byte[] desMAC = DataTypeConversion.HexStringToByteArray(ReMac);
                for (int i = 1; i <= 4; i++)
                {
                    desMAC.CopyTo(tftpMesRq, i * 6);
                }

                // Sent to the limited broadcast address so it reaches the device even without a
                // working route.
                udpClients[0].Send(tftpMesRq, tftpMesRq.Length, new IPEndPoint(IPAddress.Parse(BroadcastIP), discard));

                // A second click while the thread runs reuses it; the thread reads the sockets
                // through the lists, so it sees the ones just created.
                if (udpFwReciveThread == null || ! udpFwReciveThread.IsAlive)
                {
                    //判断之后窗口才关闭：BeginInvoke因句柄已销毁而抛出，线程随之结束
                    udpFwReciveThread = new Thread(() => { try { udpReceived(); } catch (InvalidOperationException) { } }) { IsBackground = true };
                    udpFwReciveThread.Start();
                }

            }
            catch (Exception ex)
            {
                // Any failure while building or sending is logged and the form returns to idle.
                MainForm.serilogWrapper.Error("btnFwUp_Click:", ex, "DefaultError");
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                btnExit.Enabled = true;
                btnFwUp.Enabled = true;
                tmr_TmrOut.Enabled = false;
            }
        }
        int SumNum;
        string ReSvrIP;
        string ReMac;
        string ReIP;
        /// <summary>
        /// Ports: 67 and 68 are the BOOTP server and client ports, 69 is TFTP, and 13633 is the
        /// device port that read requests and acknowledgements must come from.
        /// </summary>
        const int discard = 9;   /*空数据回复*/
        const int bootps = 67;
        const int bootpc = 68;
        const int tftpPort = 69;
        const int tftpSendPort = 13633;
        const string octet = "octet";
        const string SourceFlie = "firmware.bin";
        /// <summary>
        /// Limited broadcast address, used for discovery and BOOTP replies.
        /// </summary>
        string BroadcastIP = "255.255.255.255";

        string strFwMark;

        /// <summary>
        /// Sends block num as a TFTP DATA packet (opcode 00 03, 2-byte block number, up to 512
        /// bytes) to ReIP:13633 and arms a 2-second retransmit timer.
        /// </summary>
        private void FwSendData(int num)
        {
            try
            {
                NowNum = num;
                byte[] SendFwData = new byte[2];
                SendFwData[0] = 0x00;
                SendFwData[1] = 0x03;
                // Big-endian block number: the low byte of num / 256 and of num % 256; block 300
                // gives 0x01, 0x2C.
                byte[] bNum = BitConverter.GetBytes(num / 256);
                byte[] mNum = BitConverter.GetBytes(num % 256);

                int len = 0;
                // The 4 mark bytes are skipped: block 1 covers bytes 4 to 515, block 2 bytes 516
                // to 1027.
                int SoftPosition = (num - 1) * 512 + 4;
                if (SoftPosition + 512 > binData.Length)
                {
                    len = binData.Length - SoftPosition;
                }
                else
                {
                    len = 512;
                }

                byte[] FwData = new byte[len + 4];
                SendFwData.CopyTo(FwData, 0);
                FwData[2] = bNum[0];
                FwData[3] = mNum[0];
                DataTypeConversion.subBytes(binData, SoftPosition, len).CopyTo(FwData, 4);

                // A block under 512 bytes ends the transfer; when the data fills its last block
                // exactly, the acknowledgement asks for one more block of length 0, which ends it.
                if (len < 512)
                {
                    UpgradeIsEnd = true;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpEnd") + "100%";
                    progressFwUp.Value = 100;
                }
                else
                {
                    // Integer division in the divisor: with binData 10244 bytes it is 20, so block
                    // 10 shows 50%; full blocks stay at or below 100.
                    double per = (double)num / (binData.Length / 512) * 100;
                    progressFwUp.Value = (int) per;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_Uping") +
                                         per.ToString().Split('.')[0] + "%";
                }

                // Re-armed on every send, so a missing acknowledgement leads tmr_TmrOut_Tick to
                // resend NowNum.
                udpClients[2].Send(FwData, FwData.Length, new IPEndPoint(IPAddress.Parse(ReIP), tftpSendPort));
                tmr_TmrOut.Interval = 2000;
                tmr_TmrOut.Enabled = true;
            }
            catch
            {
                // A failed send returns the form to idle and clears the progress bar.
                btnExit.Enabled = true;
                btnFwUp.Enabled = true;
                tmr_TmrOut.Enabled = false;
                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                progressFwUp.Value = 0;
            }
        }

        /// <summary>
        /// Runs on the background thread: every millisecond it queues a poll on the UI thread; each
        /// poll reads at most one datagram, checking port 67 first, then 69, then 40300.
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
                    // The poll runs on the UI thread, so it can touch controls and share NowNum,
                    // UpgradeIsEnd and the timer with the timer tick without locking.
                    BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Before the first upgrade and after the form closes the list is
                            // empty, so polls do nothing.
                            if (udpClients.Count > 0)
                            {
                                IsSameFwMark = true;
                                if (udpRcvClients[0].Available > 0)
                                {
                                    receive67Data = udpRcvClients[0].Receive(ref ipEndPointReceive);
                                    // A 300-byte BOOTP request from client port 68 with op 1,
                                    // Ethernet type 1, address length 6 and hop count 0.
                                    if (receive67Data.Length == 300 && ipEndPointReceive.Port == bootpc &&
                                        receive67Data[0] == 0x01 && receive67Data[1] == 0x01 && receive67Data[2] == 0x06
                                        && receive67Data[3] == 0x00)
                                    {
                                        // Bytes 44 to 107 are the BOOTP server-name field;
                                        // trailing NUL characters are removed before comparing
                                        // with strFwMark.
                                        byte[] receiveFwMarkByte =
                                            DataTypeConversion.subBytes(receive67Data, 44, 64);
                                        string receiveFwMark = DataTypeConversion
                                            .ConvertHexToString(DataTypeConversion.ByteToHexStr(
                                                receiveFwMarkByte))
                                            .Replace("\0", "");
                                        if (strFwMark != receiveFwMark)
                                        {
                                            IsSameFwMark = false;
                                        }

                                        if (IsSameFwMark)
                                        {
                                            lblFwDescript.Text = languageManager.AllLangFun("lang_msg_SendUpRequest");

                                            // The request becomes a reply: op 2, transaction id
                                            // left in place, device IP in yiaddr at 16, this PC's
                                            // IP in siaddr at 20, the mark in sname and
                                            // firmware.bin in the file field at 108.
                                            receive67Data[0] = 0x02;
                                            receive67Data[1] = 0x01;
                                            receive67Data[2] = 0x06;
                                            receive67Data[3] = 0x00;
                                            DataTypeConversion.subBytes(receive67Data, 4, 4).CopyTo(receive67Data, 4);

                                            byte[] byFwIP = IPAddress.Parse(ReIP).GetAddressBytes();
                                            byte[] bySvrIP = IPAddress.Parse(ReSvrIP).GetAddressBytes();
                                            byte[] bySourceFlie = DataTypeConversion.HexStringToByteArray(
                                                DataTypeConversion.ConvertStringToHex(SourceFlie));

                                            byFwIP.CopyTo(receive67Data, 16);
                                            bySvrIP.CopyTo(receive67Data, 20);
                                            receiveFwMarkByte.CopyTo(receive67Data, 44);
                                            bySourceFlie.CopyTo(receive67Data, 108);

                                            // Broadcast to client port 68 from the port-67 socket,
                                            // since the device asks before using its address.
                                            udpClients[1].Send(receive67Data, receive67Data.Length,
                                                new IPEndPoint(IPAddress.Parse(BroadcastIP), bootpc));
                                        }
                                    }
                                }
                                else if (udpRcvClients[1].Available > 0)
                                {
                                    receive69Data = udpRcvClients[1].Receive(ref ipEndPointReceive);
                                    // Accepted as a read request only from ReIP:13633 with 21
                                    // bytes: opcode, 13-byte name, 6-byte mode.
                                    if (receive69Data.Length == 21 && ipEndPointReceive.Port == tftpSendPort &&
                                        ipEndPointReceive.Address.ToString() == ReIP &&
                                        (receive69Data[0] == 0x00 || receive69Data[0] == 0x01))
                                    {
                                        // Bytes 2 to 14 hold firmware.bin plus NUL, bytes 15 to 20
                                        // hold octet plus NUL; both must match before block 1 is
                                        // sent.
                                        string receiveFilename = DataTypeConversion
                                            .ConvertHexToString(
                                                DataTypeConversion.ByteToHexStr(
                                                    DataTypeConversion.subBytes(receive69Data, 2, 13)))
                                            .Replace("\0", "");
                                        if (SourceFlie == receiveFilename)
                                        {
                                            string receivetransferMode = DataTypeConversion
                                                .ConvertHexToString(
                                                    DataTypeConversion.ByteToHexStr(
                                                        DataTypeConversion.subBytes(receive69Data, 15, 6)))
                                                .Replace("\0", "");
                                            if (octet == receivetransferMode)
                                            {
                                                tmr_TmrOut.Enabled = false; //查询固件包成功

                                                // Leaving -1 switches the timer from discovery
                                                // timeout to block retransmission.
                                                Recount = 0;

                                                FwSendData(1);
                                            }
                                        }
                                    }
                                }
                                else if (udpClients[2].Available > 0)
                                {
                                    receive40300Data = udpClients[2].Receive(ref ipEndPointReceive);
                                    // A 4-byte acknowledgement from ReIP:13633; any such packet
                                    // stops the retransmit timer, even if it is not opcode 00 04.
                                    if (receive40300Data.Length == 4 && ipEndPointReceive.Port == tftpSendPort 
                                        && ipEndPointReceive.Address.ToString() == ReIP)
                                    {
                                        tmr_TmrOut.Enabled = false;
                                        if (receive40300Data[0] == 0 && receive40300Data[1] == 4)
                                        {
                                            // Big-endian block number: bytes 0x01, 0x2C give 300.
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
                                                // Each acknowledgement resets the retry count and
                                                // sends the block after the one acknowledged.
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
                            // Any error in a poll returns the form to idle; the thread keeps
                            // polling.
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

        /// <summary>
        /// In discovery (Recount -1) the first tick fails; during transfer up to 9 resends of
        /// NowNum follow before the timeout message.
        /// </summary>
        private void tmr_TmrOut_Tick(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Closing the sockets empties udpClients, so queued polls stop reading; the thread then
        /// exits once the handle is gone.
        /// </summary>
        private void WebUpForm_FormClosed(object sender, FormClosedEventArgs e)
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

        private void WebUpForm_SizeChanged(object sender, EventArgs e)
        {
        }
    }
}
