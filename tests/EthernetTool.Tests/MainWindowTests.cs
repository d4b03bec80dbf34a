using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EthernetTool.Commn;
using EthernetTool.Config;
using Xunit;

namespace EthernetTool.Tests
{
    /// <summary>Jobs 8, 12, 16, 17 and 19, through the main window as Program.Main shows it.</summary>
    public class MainWindowTests
    {
        static string Config()
        {
            return File.ReadAllText(Path.Combine(ConfigHelper.CONFIG_DIR, "config.json"));
        }

        [Fact]
        public void UserAndPasswordFromTheLoginDialogAreSavedAndReadByTheNextStart()
        {
            var form = Ui.StartMainForm();
            using (new Dialogs(login =>
            {
                Ui.Get<TextBox>(login, "txtUserName").Text = "root";
                Ui.Get<TextBox>(login, "txtPwd").Text = "secret";
                Ui.Get<Button>(login, "btnLogin").PerformClick();
            }))
            {
                Ui.Call(form, "用户名和密码设置ToolStripMenuItem_Click", null, EventArgs.Empty);
            }
            Assert.Equal("root", MainForm.username);
            Assert.Equal("secret", MainForm.pwd);
            Assert.True(Ui.Pump(() => Config().Contains("\"secret\"")));

            MainForm.username = MainForm.pwd = "admin";
            Ui.StartMainForm();
            Assert.Equal("root", MainForm.username);
            Assert.Equal("secret", MainForm.pwd);
            MainForm.configHelper.SaveLoginConfigAsync(MainForm.username = "admin", MainForm.pwd = "admin").Wait();
        }

        [Fact]
        public void ChosenNetworkCardIsCheckedAndSaved()
        {
            var form = Ui.StartMainForm();
            var menu = Ui.Get<ToolStripMenuItem>(form, "toStripMChoicNet");
            Ui.Call(form, "netWorkQuery");
            var card = menu.DropDownItems.Cast<ToolStripMenuItem>().Single(i => i.Text == "eth0");
            card.PerformClick();
            Assert.True(card.Checked);
            Assert.True(Ui.Pump(() => Config().Contains("\"SelectedNetCardName\": \"eth0\"")));
        }

        [Fact]
        public void LanguageSwitchReachesEveryFormAndIsKept()
        {
            MainForm.zhFlag = true;
            var form = Ui.StartMainForm();
            var language = Ui.Get<ToolStripMenuItem>(form, "lang_ToolStripMenuItem");
            language.PerformClick();
            Assert.Equal("Search", Ui.Get<Button>(form, "btn_search").Text);
            Assert.Equal("Basic Set", Ui.Get<GroupBox>(form, "grpBasicSet").Text);
            Assert.Equal("DeviceIP", Ui.Get<DataGridView>(form, "dgv_devices").Columns[0].HeaderText);
            Assert.Equal("中文", language.Text);
            Assert.Equal(new[] { "Please enter username and password", "Please select the currently used network card",
                "FwUP", "Web Upgrade", "Parameter Upgrade" },
                new Form[] { new frmLogin(), new frmNetCard(), new FwUpForm(), new WebUpForm(), new ParamUpForm() }.Select(Shown));
            Assert.Equal("Please wait...", FrmWaiting.getLoading().Text);
            Assert.True(Ui.Pump(() => Config().Contains("\"Lang\": \"False\"")));

            MainForm.zhFlag = true;
            Ui.StartMainForm();
            Assert.False(MainForm.zhFlag);
            language.PerformClick();
            Assert.Equal("搜索", Ui.Get<Button>(form, "btn_search").Text);
        }

        static string Shown(Form form)
        {
            form.Show();
            var text = form.Text;
            form.Dispose();
            return text;
        }

        [Fact]
        public void AdPictureOpensTheVendorPageInTheSystemBrowser()
        {
            var opened = Path.GetFullPath("opened.txt");
            File.Delete(opened);
            var bin = Directory.CreateDirectory(Path.GetFullPath("fakebin")).FullName;
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            MainForm.zhFlag = true;
            var form = Ui.StartMainForm();
            Ui.Call(Ui.Get<PictureBox>(form, "img_ad"), "OnClick", EventArgs.Empty);
            Assert.True(Ui.Pump(() => File.Exists(opened) && File.ReadAllText(opened) == "https://www.vendor.example/\n"));
        }

        [Fact]
        public void LoggerWritesEveryLevelToTheDailyFile()
        {
            var logger = new SerilogWrapper();
            logger.Information("search {done}");
            logger.Error("send failed", new InvalidOperationException("no route"));
            var file = Path.Combine(CommanMethod.EXE_BASE_PATH, "logs", $"log-{DateTime.Now:yyyyMMdd}.txt");
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var text = reader.ReadToEnd();
                Assert.Contains("[INF] [DefaultInformation] search {done}", text);
                Assert.Contains("[ERR] [DefaultError] send failed", text);
                Assert.Contains("System.InvalidOperationException: no route", text);
            }
        }
    }
}
