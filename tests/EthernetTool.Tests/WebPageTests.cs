/*
 * Drives the main window's device web page features. The tests search and click a row through
 * private handlers, double-click to load the page in the embedded Chromium browser, use the
 * context menu that passes the URL to xdg-open, and reach a device in another subnet through a
 * temporary local address. Results are read from the grid's WebPage cell, the dialogs caught by
 * Dialogs, and the device logs under Ui.Devices. Other tests call the request and JavaScript
 * dialog handlers, the subnet and temporary-address helpers, and AdaptersHelper directly. One test
 * starts the program as a separate process to check that a temporary address recorded in
 * config.json is removed at startup. The address tests change the real eth0 interface.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using EthernetTool.cefSharp;
using EthernetTool.Commn;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EthernetTool.Tests
{
    /// <summary>Jobs 9, 10 and 11: the device's web page, through the main window; and the rules they rest on.</summary>
    public class WebPageTests
    {
        /// <summary>Searches, then clicks the device's row as a user does (its parameters are read); returns the grid.</summary>
        static DataGridView SearchAndClick(MainForm form, string ip)
        {
            var grid = Ui.Get<DataGridView>(form, "dgv_devices");
            // Handle installs a WindowsFormsSynchronizationContext, so the search's awaits resume
            // through the message loop that Pump drives.
            Ui.Handle(form, "btn_search_Click", null, EventArgs.Empty);
            // The search is done when the grid is enabled again and holds the device's row; this
            // waits up to 15 seconds.
            Assert.True(Ui.Pump(() => grid.Enabled && grid.Rows.Cast<DataGridViewRow>().Any(r => r.Cells["deviceIP"].Value.ToString() == ip), 15000));
            var row = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["deviceIP"].Value.ToString() == ip);
            // The current cell is moved to the row the event names, as a real click would leave
            // it.
            grid.CurrentCell = row.Cells[0];
            Ui.Handle(form, "dgv_devices_CellMouseUp", grid, new DataGridViewCellMouseEventArgs(0, row.Index, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            // The row's parameters count as read once the mask box is filled.
            Assert.True(Ui.Pump(() => Ui.Get<TextBox>(form, "txtMask").Text != ""));
            return grid;
        }

        static void DoubleClick(MainForm form)
        {
            // Acts on the row that SearchAndClick made current.
            Ui.Handle(form, "dgv_devices_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
        }

        /// <summary>A device stand-in's log.</summary>
        static string DeviceLog(string name)
        {
            return File.ReadAllText(Path.Combine(Ui.Devices, name + ".log"));
        }

        static bool Ticked(DataGridView grid)
        {
            // A √ in the WebPage cell marks the row whose page was opened.
            return grid.CurrentRow.Cells["WebPage"].Value.ToString() == "√";
        }

        [Fact]
        public void DoubleClickOpensThePageWithItsAlertSourceAndDownload()
        {
            var form = Ui.StartMainForm();
            var grid = SearchAndClick(form, "198.51.100.20");
            var browser = Ui.Get<ChromiumWebBrowser>(form, "chromeBrowser");
            using (var dialogs = new Dialogs())
            {
                DoubleClick(form);
                // The tick appears only after the page has loaded.
                Assert.True(Ui.Pump(() => Ticked(grid), 10000));
                // This text comes from the page's alert, caught by Dialogs.
                Assert.True(Ui.Pump(() => dialogs.Texts.Contains("ETH-OLD version 1034: page loaded")));
            }

            // The button opens a DevTools window, whose first control's text holds the page
            // source.
            Ui.Get<Button>(form, "button1").PerformClick();
            var devTools = Application.OpenForms.Cast<Form>().Last(f => f.Text.StartsWith("DevTools"));
            Assert.Contains("<h1>ETH-OLD</h1>", devTools.Controls[0].Text);
            devTools.Close();

            // The download may land in either folder, so both are cleared first and then watched.
            var saved = new[] { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"), AppDomain.CurrentDomain.BaseDirectory }
                .Select(folder => Path.Combine(folder, "config.txt")).ToList();
            saved.Where(File.Exists).ToList().ForEach(File.Delete);
            browser.Load("http://198.51.100.20/download");
            Assert.True(Ui.Pump(() => saved.Any(f => File.Exists(f) && File.ReadAllText(f).Contains("name=ETH-OLD")), 10000));
        }

        [Fact]
        public void WrongCredentialsAreRetriedWithThePortAndReportedAfterTheThirdRetry()
        {
            var form = Ui.StartMainForm();
            var grid = SearchAndClick(form, "198.51.100.21");
            // pwd is static, so the finally block restores it for later tests.
            MainForm.pwd = "wrong";
            try
            {
                using (var dialogs = new Dialogs())
                {
                    DoubleClick(form);
                    // The report is a dialog whose text begins "400:", raised after the retries.
                    Assert.True(Ui.Pump(() => dialogs.Texts.Any(t => t.StartsWith("400:")), 15000));
                    var log = DeviceLog("dev2");
                    // each retry asks for the device's address with the port, not for a path made of ports
                    Assert.Contains("GET / from", log);
                    Assert.DoesNotContain("GET /:80", log);
                    // A page that failed to open leaves the row unticked.
                    Assert.False(Ticked(grid));
                }
            }
            finally
            {
                MainForm.pwd = "admin";
            }
        }

        /// <summary>
        /// Implements the callbacks of both handlers and records the last answer. The two-string
        /// Continue serves authentication, and the bool Continue serves JavaScript dialogs.
        /// </summary>
        sealed class Callback : IAuthCallback, IJsDialogCallback
        {
            public string Answer;
            public void Continue(string username, string password) => Answer = username + ":" + password;
            public void Cancel() => Answer = "cancel";
            public void Continue(bool success, string userInput) => Answer = success.ToString();
        }

        [Fact]
        public void CredentialsGoOnlyToTheOpenedDevice_AndLeavingAPageIsAnswered()
        {
            // The handler is built with a bare Label, and the browser and frame are passed as
            // null.
            IRequestHandler requests = new RequestEventHandler(new Label());
            // currentWebPageHost decides which host receives the stored credentials.
            MainForm.currentWebPageHost = "198.51.100.20";
            var callback = new Callback();
            // For any other host, the handler returns false and leaves the callback untouched.
            Assert.False(requests.GetAuthCredentials(null, null, "http://198.51.100.21/", false, "198.51.100.21", 80, "", "basic", callback));
            Assert.Null(callback.Answer);
            Assert.True(requests.GetAuthCredentials(null, null, "http://198.51.100.20/", false, "198.51.100.20", 80, "", "basic", callback));
            // The credentials offered are the user and password admin.
            Assert.Equal("admin:admin", callback.Answer);

            IJsDialogHandler dialogs = new JsDialogHandler(new Label());
            // The leave-page prompt is handled and continued with success, so no dialog appears.
            Assert.True(dialogs.OnBeforeUnloadDialog(null, null, "leave?", false, callback));
            Assert.Equal("True", callback.Answer);
        }

        [Fact]
        public void ContextMenuOpensThePageInTheSystemBrowser()
        {
            // From here on, any xdg-open call appends its URL to the returned file.
            var opened = Ui.FakeXdgOpen("browser");
            var form = Ui.StartMainForm();
            SearchAndClick(form, "198.51.100.20");
            // Any dialog the menu handler shows is cancelled.
            using (new Dialogs(f => f.DialogResult = DialogResult.Cancel))
            {
                Ui.Handle(form, "外置网页配置ToolStripMenuItem_Click", null, EventArgs.Empty);
            }
            // The URL carries an explicit :80, and echo adds the trailing newline.
            Assert.True(Ui.Pump(() => File.Exists(opened) && File.ReadAllText(opened) == "http://198.51.100.20:80\n"));
        }

        static string[] Addresses(string prefix)
        {
            // Collects every unicast address on any interface that starts with the prefix, so
            // added or removed addresses can be spotted by difference.
            return NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address.ToString()).Where(a => a.StartsWith(prefix)).ToArray();
        }

        [Fact]
        public void DeviceInAnotherSubnetIsReachedThroughATemporaryAddressAfterARebootAndTheWait()
        {
            var form = Ui.StartMainForm();
            // This snapshot is compared against later to find the temporary address and to confirm
            // it was removed.
            var before = Addresses("198.51.100.");
            var grid = SearchAndClick(form, "198.51.100.200");
            FrmWaiting waiting = null;
            // The waiting form is not answered: it is kept so its caption can be read, and it
            // closes by itself.
            using (var dialogs = new Dialogs(f => { if (f is FrmWaiting w) waiting = w; else f.DialogResult = DialogResult.OK; }))
            {
                DoubleClick(form);
                Assert.True(Ui.Pump(() => Ticked(grid), 10000));
                // Exactly one new local address must appear, and it must differ from the device's
                // address.
                var temporary = Assert.Single(Addresses("198.51.100.").Except(before));
                Assert.NotEqual("198.51.100.200", temporary);
                // The caption shows that the wait counted to its final step.
                Assert.EndsWith("10 / 10", Ui.Get<Label>(waiting, "lblCaption").Text);
                // The device's log shows it received the reset command.
                Assert.Contains("CONTROL RESET", DeviceLog("dev3"));

                // The clear-address menu item must restore exactly the snapshot taken earlier.
                Ui.Handle(form, "tolStripMClsIP_Click", null, EventArgs.Empty);
                Assert.Equal(before, Addresses("198.51.100."));
            }
        }

        [Fact]
        public void WaitingWindowClosesWhenItsMethodFails()
        {
            var waiting = FrmWaiting.getLoading();
            // The method throws at once, and the form must still close.
            waiting.SetExecuteMethod(() => throw new IOException("no device"));
            bool timedOut = false;
            using (var timer = new Timer { Interval = 10000 })
            {
                // The timer is a fallback: after 10 seconds it closes the form and marks a
                // timeout, so a hang fails the test instead of blocking it.
                timer.Tick += (s, e) => { timedOut = true; waiting.Close(); };
                timer.Start();
                waiting.ShowDialog();
            }
            Assert.False(timedOut);
        }

        [Fact]
        public void TemporaryAddressSavedInTheConfigIsRemovedByTheNextStart()
        {
            // Looks up eth0's index, since the addresses are added to that interface.
            int index = AdaptersHelper.GetAdapters().Single(a => a.Description == "eth0").InterfaceIndex;
            using (var program = new ProgramProcess())
            {
                var file = Path.Combine(program.Folder, "config", "config.json");
                program.Start();
                // The first start creates config.json. Waiting for the window title confirms the
                // program is up before the file is checked.
                program.WaitWindow("EthernetTool V1.3.4");
                Assert.True(Ui.Pump(() => File.Exists(file)));
                // The program is stopped so the config can be edited before the next start.
                program.Stop();

                // A return of 0 means the address was added. The context is the handle later used
                // to delete it.
                Assert.Equal(0u, AdaptersHelper.AddIpAddressToInterface("198.51.100.99", "255.255.255.0", index, out uint context, out _));
                var config = JObject.Parse(File.ReadAllText(file));
                // DeleteTemIp holds contexts, each followed by a comma; here there is one.
                config["NetCard"]["DeleteTemIp"] = context + ",";
                File.WriteAllText(file, config.ToString());
                program.Start();
                // The second start must delete the recorded address within 60 seconds.
                Assert.True(Ui.Pump(() => Addresses("198.51.100.99").Length == 0, 60000));
            }
        }

        [Theory]
        [InlineData("198.51.100.10", "255.255.255.0", "198.51.100.20", "255.255.255.0", true)]
        [InlineData("198.51.100.10", "255.255.255.0", "198.51.100.200", "255.255.255.128", false)]
        [InlineData("10.1.2.3", "255.0.0.0", "10.200.0.1", "255.0.0.0", true)]
        public void SameSegmentIsEachAddressUnderItsOwnMask(string ip1, string mask1, string ip2, string mask2, bool same)
        {
            Assert.Equal(same, DataTypeConversion.judgeNetSegment(ip1, mask1, ip2, mask2));
        }

        [Theory]
        [InlineData("198.51.100.200")]
        [InlineData("10.0.0.2")]
        [InlineData("10.0.0.253")]
        public void TemporaryAddressIsAnotherHostOfTheDevicesNetwork(string device)
        {
            // TemporaryIP is random, so it is drawn 200 times per case.
            for (int i = 0; i < 200; i++)
            {
                var parts = DataTypeConversion.TemporaryIP(device).Split('.');
                // The first three octets must stay the device's. The cases include the boundary
                // hosts .2 and .253.
                Assert.Equal(device.Substring(0, device.LastIndexOf('.')), string.Join(".", parts.Take(3)));
                // The last octet must stay between 2 and 253, and the result must not equal the
                // device's own address.
                Assert.InRange(int.Parse(parts[3]), 2, 253);
                Assert.NotEqual(device, string.Join(".", parts));
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("2001:db8::1")]
        public void NoTemporaryAddressWithoutAnIPv4Device(string device)
        {
            // An empty or IPv6 device address yields an empty string instead of a temporary
            // address.
            Assert.Equal("", DataTypeConversion.TemporaryIP(device));
        }

        [Fact]
        public void AdaptersHelperAddsAndRemovesTheAddressOnTheInterface()
        {
            int index = AdaptersHelper.GetAdapters().Single(a => a.Description == "eth0").InterfaceIndex;
            // Returns 0 on success along with the context that identifies the added address.
            Assert.Equal(0u, AdaptersHelper.AddIpAddressToInterface("198.51.100.98", "255.255.255.0", index, out uint context, out _));
            Assert.Equal(new[] { "198.51.100.98" }, Addresses("198.51.100.98"));
            // Adding the same address a second time returns nonzero.
            Assert.NotEqual(0u, AdaptersHelper.AddIpAddressToInterface("198.51.100.98", "255.255.255.0", index, out _, out _));

            // the context as config.json keeps it for the next start
            Assert.Equal(0u, AdaptersHelper.DeleteIpAddressToInterface(uint.Parse(context.ToString())));
            // After deletion the address is gone from every interface.
            Assert.Empty(Addresses("198.51.100.98"));
            // Deleting the same context a second time returns nonzero.
            Assert.NotEqual(0u, AdaptersHelper.DeleteIpAddressToInterface(context));
        }
    }
}
