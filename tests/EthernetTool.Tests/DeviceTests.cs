/*
 * Drives MainForm's private event handlers on a live form to test search, reading, writing,
 * reboot, factory reset, password handling and device error codes. The devices answer on the
 * network and log what they receive. Helpers find controls by name through Ui, and Search, Click
 * and Set pump the message loop until the form has answered or a fixed wait ends. Effects on a
 * device are checked by counting its log lines before and after an action, and settings a test
 * changes are written back to the values other tests expect.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EthernetTool.Language;
using Xunit;

namespace EthernetTool.Tests
{
    /// <summary>Jobs 2-7 through the main window against the device stand-ins dev1 (old protocol) and dev2 (JSON); dev3 answers the search too.</summary>
    public class DeviceTests
    {
        /// <summary>
        /// The MAC picks which log Logged reads: Old selects the old-protocol device's log, and
        /// every other MAC maps to the JSON device's log. Changed follows Shown's format of IP type
        /// index, IP, mask and gateway.
        /// </summary>
        const string Old = "02 00 5E 10 00 20", Json = "02 00 5E 10 00 21";
        const string Changed = "1 198.51.100.99 255.255.0.0 198.51.100.254";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own main form; static
        /// fields such as MainForm.pwd are still shared between tests.
        /// </summary>
        readonly MainForm form = Ui.StartMainForm();

        DataGridView Grid => Ui.Get<DataGridView>(form, "dgv_devices");
        DataTable Devices => Ui.Get<DataTable>(form, "dtDevice");
        TextBox Box(string name) => Ui.Get<TextBox>(form, name);
        ComboBox IpType => Ui.Get<ComboBox>(form, "cmbIpType");
        ToolStripMenuItem Menu(string name) => Ui.Get<ToolStripMenuItem>(form, name);

        static string Lang(string key) => new LanguageManager().AllLangFun(key);

        /// <summary>The stand-in's log lines that contain the text: dev1.log (old protocol) or dev2.log (JSON).</summary>
        static int Logged(string mac, string text) =>
            File.ReadAllLines(Path.Combine(Ui.Devices, mac == Old ? "dev1.log" : "dev2.log")).Count(l => l.Contains(text));

        void Run(string handler, object sender, EventArgs e) => Ui.Handle(form, handler, sender, e);

        void Search(int rows = 3)
        {
            Run("btn_search_Click", null, EventArgs.Empty);
            // The search button stays disabled while a search runs, and the wait ends when it is
            // enabled again, up to 10 seconds. The row count then shows whether the grid was
            // replaced.
            Assert.True(Ui.Pump(() => Ui.Get<Button>(form, "btn_search").Enabled, 10000));
            Assert.Equal(rows, Devices.Rows.Count);
        }

        /// <summary>Clicks the device's row as the grid does: makes it current, then CellMouseUp.</summary>
        void Click(string mac)
        {
            var row = Grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["MacAddr"].Value == mac);
            // The handler acts on the current row, so setting CurrentCell first makes the event
            // apply to this device.
            Grid.CurrentCell = row.Cells[0];
            Run("dgv_devices_CellMouseUp", Grid,
                new DataGridViewCellMouseEventArgs(0, row.Index, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            // A filled gateway box is taken as the sign that the device's parameters arrived. This
            // wait is not asserted, so a failed read leaves the box empty for the caller to check.
            Ui.Pump(() => Box("txtGateWay").Text != "", 1500);
        }

        string Shown() => $"{IpType.SelectedIndex} {Box("txtStaticIP").Text} {Box("txtMask").Text} {Box("txtGateWay").Text}";

        void Set(string mac, string values)
        {
            // Clicking first loads the device into the form, so fields that values does not set
            // keep what the device reported.
            Click(mac);
            var v = values.Split(' ');
            IpType.SelectedIndex = int.Parse(v[0]);
            Box("txtStaticIP").Text = v[1];
            Box("txtMask").Text = v[2];
            Box("txtGateWay").Text = v[3];
            Run("btnSet_Click", null, EventArgs.Empty);
            // Pump with a condition that never holds acts as a fixed one-second wait for the write
            // to reach the device.
            Ui.Pump(() => false, 1000);
        }

        [Fact]
        public void SearchFillsTheGridFromBothProtocolsAndASecondSearchReplacesIt()
        {
            // The second pass must again end with exactly three rows, which shows that a repeated
            // search replaces the rows instead of adding to them. Ordinal sorting makes the
            // comparison independent of the order in which answers arrive.
            for (int i = 0; i < 2; i++)
            {
                Search();
                Assert.Equal(new[]
                {
                    "198.51.100.200|ETH-SUBNET|02 00 5E 10 00 22|1034||0x08040000|0x080F0000|ETHA1",
                    "198.51.100.20|ETH-OLD|" + Old + "|1034||||",
                    "198.51.100.21|ETH-JSON|" + Json + "|1034||0x08040000|0x080F0000|ETHA1"
                }, Devices.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).OrderBy(r => r, StringComparer.Ordinal));
            }
        }

        [Theory]
        [InlineData(Old, "198.51.100.20", "80")]
        [InlineData(Json, "198.51.100.21", "")]
        public void ClickingARowShowsTheDevicesIpSettings(string mac, string ip, string webPort)
        {
            Search();
            Click(mac);
            // Both devices show IP type 0 with the same mask and gateway, and only the
            // old-protocol device reports a web port.
            Assert.Equal($"0 {ip} 255.255.255.0 198.51.100.1", Shown());
            Assert.Equal(webPort, Box("txtServerPort").Text);
        }

        [Fact]
        public void ReadAnswerOfTheParameterBlockAloneIsShownToo()
        {
            // A 67-byte block goes straight to ReceiveData along with its hex text. Byte 6,
            // holding 80, shows as port 80. Bytes 9 to 20 hold IP, gateway and mask, each with its
            // octets in reverse order.
            var block = new byte[67];
            block[3] = 0x80;
            block[6] = 80;
            new byte[] { 20, 100, 51, 198, 1, 100, 51, 198, 0, 255, 255, 255 }.CopyTo(block, 9);
            Ui.Call(form, "ReceiveData", BitConverter.ToString(block).Replace("-", ""), block);
            Assert.Equal("0 198.51.100.20 255.255.255.0 198.51.100.1", Shown());
            Assert.Equal("80", Box("txtServerPort").Text);
        }

        [Theory]
        [InlineData(Old, "198.51.100.20", "0x05 write params", "0x04 save")]
        [InlineData(Json, "198.51.100.21", "SETPARA IP", "CONTROL RESET")]
        public void SetReachesTheDeviceAndReadingAgainShowsIt(string mac, string ip, string write, string save)
        {
            Search();
            // Counting before the action keeps the check independent of earlier tests that also
            // wrote to this device.
            int writes = Logged(mac, write), saves = Logged(mac, save);
            // The second value set is the device's starting configuration, so the test leaves the
            // device as it found it. Each Set must add one write line and one save line.
            foreach (var values in new[] { Changed, $"0 {ip} 255.255.255.0 198.51.100.1" })
            {
                Set(mac, values);
                Click(mac);
                Assert.Equal(values, Shown());
            }
            Assert.Equal(writes + 2, Logged(mac, write));
            Assert.Equal(saves + 2, Logged(mac, save));
        }

        [Theory]
        [InlineData("txtGateWay", "", "lang_Hint_Null_GateWay")]
        [InlineData("txtMask", "", "lang_Hint_Null_SubnetMask")]
        [InlineData("txtStaticIP", "", "lang_Hint_Null_StaticIP")]
        [InlineData("txtGateWay", "198.51.100.300", "lang_Hint_GateWay")]
        [InlineData("txtMask", "255.255.x.0", "lang_Hint_SubnetMask")]
        [InlineData("txtStaticIP", "198.51.100.20.1", "lang_Hint_StaticIP")]
        public void EmptyOrMalformedFieldShowsItsMessageAndSendsNothing(string field, string text, string message)
        {
            Search();
            Click(Old);
            Box(field).Text = text;
            // Lines containing " from " are counted as packets the device received; an unchanged
            // count after the click means validation stopped the send.
            int sent = Logged(Old, " from ");
            using (var dialogs = new Dialogs())
            {
                Run("btnSet_Click", null, EventArgs.Empty);
                Ui.Pump(() => false, 500);
                // Exactly one dialog must appear, carrying this field's message in the current
                // language from LanguageManager.
                Assert.Equal(new[] { Lang(message) }, dialogs.Texts);
            }
            Assert.Equal(sent, Logged(Old, " from "));
        }

        [Theory]
        [InlineData(Old, "0x02 reboot")]
        [InlineData(Json, "CONTROL RESET reboot")]
        public void RebootReachesTheDeviceAndClearsTheGrid(string mac, string line)
        {
            Search();
            int reboots = Logged(mac, line);
            Click(mac);
            Run("重启ToolStripMenuItem_Click", Menu("重启ToolStripMenuItem"), EventArgs.Empty);
            // The grid must empty after the command, and the device's log must gain one reboot
            // line; both waits use Pump's default time.
            Assert.True(Ui.Pump(() => Devices.Rows.Count == 0));
            Assert.True(Ui.Pump(() => Logged(mac, line) == reboots + 1));
        }

        [Theory]
        [InlineData(Old, "0 198.51.100.20 255.255.255.0 198.51.100.1")]
        [InlineData(Json, "0 198.51.100.21 255.255.255.0 198.51.100.1")]
        public void FactoryResetRestoresTheDefaultsAndClearsTheGrid(string mac, string defaults)
        {
            Search();
            // Changing the settings first lets the test tell restored defaults apart from values
            // that simply stayed.
            Set(mac, Changed);
            Click(mac);
            Assert.Equal(Changed, Shown());
            Run("恢复出厂ToolStripMenuItem_Click", Menu("恢复出厂ToolStripMenuItem"), EventArgs.Empty);
            Assert.True(Ui.Pump(() => Devices.Rows.Count == 0));
            Search();
            Click(mac);
            Assert.Equal(defaults, Shown());
        }

        [Theory]
        [InlineData(Old)]
        [InlineData(Json)]
        public void WrongPasswordShowsTheMessageThenTheLoginDialogAndTheRightOneGoesThrough(string mac)
        {
            Search();
            // The static password is shared with every later test, so this test ends with it set
            // back to the correct one through the login dialog.
            MainForm.pwd = "wrong";
            // The callback answers each dialog: the login form gets the right password and is
            // submitted, and any other dialog is closed with OK.
            using (var dialogs = new Dialogs(f =>
            {
                if (f is frmLogin)
                {
                    Ui.Get<TextBox>(f, "txtPwd").Text = "admin";
                    Ui.Get<Button>(f, "btnLogin").PerformClick();
                }
                else
                {
                    f.DialogResult = DialogResult.OK;
                }
            }))
            {
                Click(mac);
                Assert.True(Ui.Pump(() => dialogs.Texts.Count == 2));
                Assert.Equal(new[] { Lang("lang_Hint_PswdErr"), Lang("lang_frmLogin") }, dialogs.Texts);
            }
            // The first read failed, so no parameters were shown; the second click uses the
            // password from the dialog and succeeds.
            Assert.Equal("", Box("txtGateWay").Text);
            Assert.Equal("admin", MainForm.pwd);
            Click(mac);
            Assert.Equal("198.51.100.1", Box("txtGateWay").Text);
        }

        [Theory]
        [InlineData(1, "lang_Hint_MSGInvalid")]
        [InlineData(2, "lang_Hint_TYPEInvalid")]
        [InlineData(3, "lang_Hint_CMDInvalid")]
        [InlineData(4, "lang_Hint_PswdErr")]
        [InlineData(5, "lang_Hint_ParamErr")]
        [InlineData(6, "lang_Hint_OtherErr")]
        public void DeviceErrorCodesShowTheirMessages(int err, string message)
        {
            // a JSON device of this test's own: found by the search, answers GETPARA with ERR n
            const string mac = "02 00 5E 10 00 99", flag = "FENRINIX1566";
            // Binds both ports with ReuseAddress so this device can listen alongside the form and
            // the other devices, and gives each socket a background receive loop.
            var sockets = new[] { 1566, 1901 }.Select(port =>
            {
                var udp = new UdpClient();
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
                new Thread(() =>
                {
                    // Closing the socket in the finally block makes Receive throw, and the empty
                    // catch then ends the loop.
                    try
                    {
                        while (true)
                        {
                            var from = new IPEndPoint(IPAddress.Any, 0);
                            var text = Encoding.UTF8.GetString(udp.Receive(ref from));
                            // A search request gets the device's MAC only when it comes from a
                            // non-loopback address. Any other packet that names the MAC gets the
                            // error code, and everything else is ignored.
                            var reply = text.Contains("\"SEARCH\"") && !IPAddress.IsLoopback(from.Address) ? $"{{\"MAC\":\"{mac}\",\"DEV\":\"FAKE\"}}"
                                : text.Contains(mac) ? $"{{\"ERR\":{err}}}" : null;
                            if (reply != null)
                            {
                                // The reply is framed by the flag text on both sides.
                                var bytes = Encoding.UTF8.GetBytes(flag + reply + flag);
                                udp.Send(bytes, bytes.Length, from);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true }.Start();
                return udp;
            }).ToList();
            try
            {
                // This test's device raises the expected row count to four.
                Search(4);
                using (var dialogs = new Dialogs())
                {
                    Click(mac);
                    Assert.True(Ui.Pump(() => dialogs.Texts.Count > 0));
                    Assert.Equal(Lang(message), dialogs.Texts[0]);
                }
            }
            finally
            {
                // Closing both sockets frees the ports for later tests and stops the receive
                // threads.
                sockets.ForEach(s => s.Close());
            }
        }
    }
}
