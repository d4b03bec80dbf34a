/*
 * Upgrades the firmware of one device over UDP: a BOOTP-style exchange first, then a TFTP-style
 * block transfer. btnFwUp_Click loads the .bin file, opens the sockets and broadcasts a discovery
 * packet carrying the target MAC. A background thread then posts a polling delegate to the UI
 * thread about once per millisecond. That delegate answers the device's BOOTP request, starts
 * sending data when the device asks for the file, and sends the next 512-byte block after each
 * acknowledgement. FwSendData, the timeout timer and the delegate share NowNum, Recount and
 * UpgradeIsEnd. Closing the form closes every socket and lets the polling thread end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EthernetTool.Commn;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EthernetTool
{
    public partial class FwUpForm : Form
    {
        public FwUpForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Static, so the target IP and MAC hold whatever values were assigned before the form
        /// loads; Load copies them into the text boxes.
        /// </summary>
        public static string FwIP = "",FwMac="",Submask ="";
        /// <summary>
        /// Sending sockets, created on each upgrade in a fixed order that later code indexes by
        /// position: [0] discard, [1] BOOTP server port, [2] local port 40300, which also receives
        /// the device's acknowledgements.
        /// </summary>
        List<UdpClient> udpClients = new List<UdpClient>();
        /// <summary>
        /// Receiving sockets, also indexed by position: [0] port 67 for BOOTP requests, [1] port 69
        /// for the TFTP read request.
        /// </summary>
        List<UdpClient> udpRcvClients = new List<UdpClient>();
        string BroadcastIP = "255.255.255.255";
        byte[] binData;
        /// <summary>
        /// Recount is -1 while waiting for the device and 0..9 during the transfer, counting
        /// resends of block NowNum.
        /// </summary>
        int Recount, NowNum;
        bool UpgradeIsEnd;
        const int discard = 9;
        const int bootps = 67;
        const int bootpc = 68;
        const int tftpPort = 69;
        const int tftpSendPort = 13633;
        const string octet = "octet";
        const string SourceFlie = "firmware.bin";
        Thread udpFwReciveThread = null;
        IPEndPoint ipEndPointReceive = null;

        string strFwMark = null;
        int SumNum;
        string ReIP = "";
        string ReMac = "";
        string ReSvrIP = "";
        Language.LanguageManager languageManager = new Language.LanguageManager();
        private void btnFw_Click(object sender, EventArgs e)
        {
            try
            {
                // Multiselect is on, but only FileName, the first selected file, is used.
                OpenFileDialog openFileDlgAll = new OpenFileDialog
                {
                    Multiselect = true,
                    Filter ="bin files (*.bin)|*.bin",
                    FileName = txtFw.Text
                };
                if (openFileDlgAll.ShowDialog() == DialogResult.OK)
                {
                    // The returned task is not awaited, so the text box updates without waiting
                    // for the config save.
                    MainForm.configHelper.SaveFwPathConfigAsync(openFileDlgAll.FileName);
                    txtFw.Text = openFileDlgAll.FileName;
                }
            }
            catch (Exception ex)
            {
                MyMessageBox.Show(this, "打开文件出错！" + ex.Message);
            }
        }

        private void UIlanguageChange()
        {
            Text = languageManager.AllLangFun("lang_commFwUP"); 
            gpGoalChoice.Text = languageManager.AllLangFun("lang_gpGoalChoice");
            lblDesIPAddr.Text = languageManager.AllLangFun("lang_lblDesIPAddr"); 
            lblDesMACAddr.Text = languageManager.AllLangFun("lang_lblDesMACAddr");
            lblLocalIPAddr.Text = languageManager.AllLangFun("lang_lblLocalIPAddr");
            grpFwChoice.Text = languageManager.AllLangFun("lang_grpFwChoice");
            btnFwUp.Text = languageManager.AllLangFun("lang_commFwUP");
            btnExit.Text = languageManager.AllLangFun("lang_btnExit");
            label1.Text = languageManager.AllLangFun("lang_Upgrade_Hint");
        }
        private void FwUpForm_Load(object sender, EventArgs e)
        {
            UIlanguageChange();
            //获取String类型的IP和MAC，显示在
            txtDesIPAddr.Text = FwIP;
            txtDesMACAddr.Text = FwMac;
            SelectAllIp4();

            ipEndPointReceive = new IPEndPoint(IPAddress.Any, 0);
            // Result blocks the UI thread until the config read completes; a missing config or
            // path leaves the box empty.
            txtFw.Text = MainForm.configHelper.GetConfigCoreAsync().Result?.FwPath ?? "";
        }

        private void SelectAllIp4()
        {
            // Rebuilt on every drop-down, so adapters added after the form opened appear.
            cmbLocalIPAddr.Items.Clear();
            IPAddress[] arrIPAddresses = Dns.GetHostAddresses(Dns.GetHostName());
            if (arrIPAddresses.Length == 0)
            {
                return;
            }
            else
            {
                int SelectNum = 0;
                foreach (IPAddress ip in arrIPAddresses)
                {
                    //如果是IPV4地址
                    if (ip.AddressFamily.Equals(AddressFamily.InterNetwork))
                    {
                        cmbLocalIPAddr.Items.Add(ip.ToString());
                        // SelectNum keeps the index of the last IPv4 address for which judge2IP
                        // returns true against FwIP; with no match the first address stays
                        // selected.
                        if(DataTypeConversion.judge2IP(FwIP,ip.ToString()))
                        {
                            SelectNum = cmbLocalIPAddr.FindString(ip.ToString());
                        }
                    }
                }
                if (cmbLocalIPAddr.Items.Count > 0)
                    cmbLocalIPAddr.SelectedIndex = SelectNum;
            }
        }

        private void cmbLocalIPAddr_DropDown(object sender, EventArgs e)
        {
            SelectAllIp4();
        }

        private void btnFwUp_Click(object sender, EventArgs e)
        {
            try
            {
                // Sockets from an earlier attempt are closed first, so the same ports can be bound
                // again.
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
                if (udpRcvClients.Count == 0)
                {
                    // Port 67 is bound on all addresses so broadcast requests from the device
                    // arrive. These binds run before the field checks below, so an empty or
                    // unparsable local IP throws in IPAddress.Parse and is reported by the catch
                    // block instead of the empty-field message.
                    udpRcvClients.Add(new UdpClient(new IPEndPoint(IPAddress.Any, bootps)));
                    udpRcvClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), tftpPort)));
                }
                if (ReIP == "" || ReMac == "" || ReSvrIP == "")
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_nullIPorMAC"));//"IP、MAC地址或者本地IP为空，请重新选择！"
                    return;
                }
                if (txtFw.Text == "")
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_selectBin"));//"固件选择为空，请重新选择！
                    return;
                }
                if (!DataTypeConversion.judge2IP(ReIP, ReSvrIP))
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_IPnoNET"));
                    return;
                }
                string FwPath = txtFw.Text;
                if (!File.Exists(FwPath))
                {
                    MessageBox.Show(languageManager.AllLangFun("lang_msg_UpFileNotExist"));
                    return;
                }
                FileStream fsData = new FileStream(FwPath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fsData);
                binData = br.ReadBytes((int)fsData.Length);
                br.Close();
                // The first 4 bytes of the file form a mark string; the device's BOOTP request
                // must carry the same text, or it gets no reply.
                byte[] byMark = DataTypeConversion.subBytes(binData, 0, 4);
                strFwMark = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(byMark), null);
                progressFwUp.Value = 0;
                // The whole file length in 512-byte blocks, rounded up: 1030 bytes give 2 full
                // blocks plus 6 bytes, so 3.
                if (binData.Length % 512 == 0)
                {
                    SumNum = binData.Length / 512;
                }
                else
                {
                    SumNum = binData.Length / 512 + 1;
                }
                btnExit.Enabled = false;
                btnFwUp.Enabled = false;
                UpgradeIsEnd = false;
                NowNum = 0;
                // -1 marks the discovery phase: if no read request arrives within the 10 s timer,
                // the tick reports a timeout instead of resending a block.
                Recount = -1;
                tmr_TmrOut.Interval = 10000;
                tmr_TmrOut.Enabled = true;

                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), discard)));//给设备发discard端口
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), bootps)));//给设备或者校验成功发bootp端口
                udpClients.Add(new UdpClient(new IPEndPoint(IPAddress.Parse(ReSvrIP), 40300)));//给设备tftp通信端口

                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_searchUpDe");
                // 30 bytes: six 0xAA header bytes, then the 6-byte MAC at offsets 6, 12, 18 and
                // 24. A MAC string that converts to more than 6 bytes makes CopyTo throw, which
                // lands in the catch block.
                byte[] packEthData = new byte[6 + 6 * 4];
                for (int i = 0; i < 6; i++)
                {
                    packEthData[i] = 0xAA;//设置包头有6个0xAA
                }
                byte[] byFwMac = DataTypeConversion.HexStringToByteArray(ReMac);
                for (int i = 1; i <= 4; i++)
                {
                    byFwMac.CopyTo(packEthData, 6 * i);//赋值目的mac
                }
                udpClients[0].Send(packEthData, packEthData.Length, new IPEndPoint(IPAddress.Parse(BroadcastIP), discard));
                // Only one receive thread runs for the form's lifetime; later upgrades reuse it,
                // because it keeps polling as long as the handle exists.
                if (udpFwReciveThread == null || !udpFwReciveThread.IsAlive)
                {
                    //判断之后窗口才关闭：BeginInvoke因句柄已销毁而抛出，线程随之结束
                    udpFwReciveThread = new Thread(() => { try { udpReceived(); } catch (InvalidOperationException) { } })
                    {
                        IsBackground = true,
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

        private void FwSendData(int num)
        {
            try
            {
                NowNum = num;
                // A TFTP DATA packet: opcode 0,3, a big-endian block number, then up to 512
                // payload bytes.
                byte[] head = new byte[2];
                head[0] = 0;
                head[1] = 3;
                // Each block-number byte is byte 0 of BitConverter's output, which is the low byte
                // on little-endian hosts; this gives high and low bytes, e.g. block 258 is sent as
                // 1,2.
                byte[] number = BitConverter.GetBytes(num / 256);
                byte[] number2 = BitConverter.GetBytes(num % 256);
                int len;
                // The payload starts at file offset 4, skipping the mark bytes, so block 1 carries
                // bytes 4..515. For a 1004-byte file, block 2 starts at 516 and holds 488 bytes.
                int lenSum = (num - 1) * 512 + 4;
                if (lenSum + 512 > binData.Length)
                {
                    len = binData.Length - lenSum;
                }
                else
                {
                    len = 512;
                }
                byte[] data = new byte[len + 4];
                head.CopyTo(data, 0);
                data[2] = number[0];
                data[3] = number2[0];
                DataTypeConversion.subBytes(binData, lenSum, len).CopyTo(data, 4);
                // A block shorter than 512 bytes ends the transfer. If the payload is an exact
                // multiple of 512, the last block is empty: for a 516-byte file, block 2 has
                // lenSum 516 and length 0.
                if (len < 512)
                {
                    UpgradeIsEnd = true;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpEnd") + "100%";
                    progressFwUp.Value = 100;
                }
                else
                {
                    // The divisor is the whole-file block count, truncated: a 2052-byte file gives
                    // 4, so block 2 shows 50%.
                    double Per = (double)num / (binData.Length / 512) * 100;
                    progressFwUp.Value = (int)Per;
                    lblFwDescript.Text = languageManager.AllLangFun("lang_msg_Uping") + Per.ToString().Split('.')[0] + "%";
                }
                udpClients[2].Send(data, data.Length, new IPEndPoint(IPAddress.Parse(ReIP), tftpSendPort));
                // Every sent block restarts a 2 s timer; an acknowledgement stops it, and a tick
                // resends this same block.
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

        private void udpReceived()
        {
            byte[] receive67Data = null, receive69Data = null, receive40300Data = null;
            bool IsSameFwMark = true;
            //窗口关闭后句柄销毁，接收线程随之结束
            while (IsHandleCreated)
            {
                // Each BeginInvoke runs its delegate on the UI thread, so sockets and controls are
                // used there only, one datagram per delegate. The sockets are checked in the order
                // 67, 69, then 40300.
                Thread.Sleep(1);
                if (IsHandleCreated)
                    BeginInvoke(new Action(() => {
                        try
                        {
                            // udpClients stays empty until an upgrade starts; the receive sockets
                            // are created just before it, so both indexes exist here.
                            if (udpClients.Count > 0)
                            {
                                IsSameFwMark = true;
                                if(udpRcvClients[0].Available>0)
                                {
                                    receive67Data = udpRcvClients[0].Receive(ref ipEndPointReceive);
                                    // 300 bytes is the BOOTP message size; op 1 (request),
                                    // hardware type 1, address length 6, hops 0, sent from the
                                    // client port.
                                    if (receive67Data.Length == 300 && ipEndPointReceive.Port == bootpc && receive67Data[0] == 1 && receive67Data[1] == 1 && receive67Data[2] == 6 && receive67Data[3] == 0)
                                    {
                                        // Bytes 44..107 are the BOOTP server-name field; the
                                        // device places its firmware mark there.
                                        byte[] byUpgradeFwMark = DataTypeConversion.subBytes(receive67Data, 44, 64);
                                        string UpgradeFwMark = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(byUpgradeFwMark), null).Replace("\0", "");
                                        if (strFwMark != UpgradeFwMark)
                                        {
                                            IsSameFwMark = false;//当正常带出/r 等非法符号时，解析到string时会有编码问题变成乱码
                                        }
                                        if (IsSameFwMark)
                                        {
                                            lblFwDescript.Text = languageManager.AllLangFun("lang_msg_SendUpRequest");//"发送升级请求..."
                                            // The request is turned into a reply in place: op 2,
                                            // the transaction id at 4..7 kept, "your" IP at 16 set
                                            // to the device, server IP at 20 set to this host, and
                                            // the boot file name at 108.
                                            receive67Data[0] = 2;
                                            receive67Data[1] = 1;
                                            receive67Data[2] = 6;
                                            receive67Data[3] = 0;
                                            DataTypeConversion.subBytes(receive67Data, 4, 4).CopyTo(receive67Data, 4);
                                            byte[] byFwIP = IPAddress.Parse(ReIP).GetAddressBytes();
                                            byte[] bySvrIP = IPAddress.Parse(ReSvrIP).GetAddressBytes();
                                            byte[] bySourceFlie = DataTypeConversion.HexStringToByteArray(DataTypeConversion.ConvertStringToHex(SourceFlie, null));
                                            byFwIP.CopyTo(receive67Data, 16);
                                            bySvrIP.CopyTo(receive67Data, 20);
                                            byUpgradeFwMark.CopyTo(receive67Data, 44);
                                            bySourceFlie.CopyTo(receive67Data, 108);
                                            // The reply is broadcast to port 68, because the
                                            // device's own address is not assumed yet.
                                            udpClients[1].Send(receive67Data, receive67Data.Length, new IPEndPoint(IPAddress.Parse(BroadcastIP), bootpc));
                                        }
                                    }
                                }else if(udpRcvClients[1].Available > 0)
                                {
                                    receive69Data = udpRcvClients[1].Receive(ref ipEndPointReceive);
                                    // 21 bytes is a TFTP read request of this form: a 2-byte
                                    // opcode, "firmware.bin" plus a null (13 bytes) and "octet"
                                    // plus a null (6 bytes). Only the first opcode byte is
                                    // checked.
                                    if (receive69Data.Length == 21 && ipEndPointReceive.Port == tftpSendPort && ipEndPointReceive.Address.ToString() == ReIP && (receive69Data[0] == 0 || receive69Data[0] == 1))
                                    {
                                        string strTmpUpgSourceFile = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(DataTypeConversion.subBytes(receive69Data, 2, 13)), null).Replace("\0", "");
                                        if (SourceFlie == strTmpUpgSourceFile)
                                        {
                                            string strTmpUpgstyle = DataTypeConversion.ConvertHexToString(DataTypeConversion.ByteToHexStr(DataTypeConversion.subBytes(receive69Data, 15, 6)), null).Replace("\0", "");
                                            if (octet == strTmpUpgstyle)
                                            {
                                                // The discovery timeout is stopped, and Recount 0
                                                // moves the timer into resend mode before block 1
                                                // goes out.
                                                tmr_TmrOut.Enabled = false;
                                                Recount = 0;
                                                FwSendData(1);
                                            }
                                        }
                                    }
                                }else if(udpClients[2].Available> 0)
                                {
                                    receive40300Data = udpClients[2].Receive(ref ipEndPointReceive);
                                    // A 4-byte datagram from the device's TFTP port; opcode 0,4 is
                                    // an acknowledgement with a big-endian block number, e.g.
                                    // 0,4,1,2 acknowledges block 258.
                                    if (receive40300Data.Length == 4 && ipEndPointReceive.Port == tftpSendPort && ipEndPointReceive.Address.ToString() == ReIP)
                                    {
                                        tmr_TmrOut.Enabled = false;
                                        if (receive40300Data[0] == 0 && receive40300Data[1] == 4)
                                        {
                                            int num = receive40300Data[2] * 256 + receive40300Data[3];
                                            if (UpgradeIsEnd)
                                            {
                                                //之前块的重复应答：最后一块尚未应答，继续等待
                                                if (num != NowNum)
                                                {
                                                    tmr_TmrOut.Enabled = true;
                                                    return;
                                                }
                                                // On success the timer, stopped above, stays off and
                                                // the controls are re-enabled.
                                                lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpSuccess");
                                                btnFwUp.Enabled = true;
                                                btnExit.Enabled = true;
                                            }
                                            else
                                            {
                                                // Each new acknowledgement resets the retry count,
                                                // so the resend limit applies per block.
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
                            btnExit.Enabled = true;
                            btnFwUp.Enabled = true;
                            tmr_TmrOut.Enabled = false;
                            progressFwUp.Value = 0;
                            lblFwDescript.Text = languageManager.AllLangFun("lang_msg_UpFail");
                        }
                    }));
            }
        }

        private void FwUpForm_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The receive loop checks IsHandleCreated, so after close it stops posting work and the
        /// thread ends.
        /// </summary>
        private void FwUpForm_FormClosed(object sender, FormClosedEventArgs e)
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

        private void tmr_TmrOut_Tick(object sender, EventArgs e)
        {
            // During the transfer, ticks with Recount 0..8 resend block NowNum, up to 9 resends at
            // 2 s apart. At Recount 9, or at -1 during discovery, the upgrade is reported as timed
            // out.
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

        /// <summary>
        /// ControlBox is off, so this button is the only close path in the form, and it is disabled
        /// while an upgrade runs.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
