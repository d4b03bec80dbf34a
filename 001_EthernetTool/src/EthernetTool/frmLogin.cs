/*
 * Dialog that edits the user name and password held in MainForm's static fields. It shows the
 * current values on load. On confirm it writes them back, hands them to the config helper for
 * saving, and closes with OK; Cancel leaves the fields unchanged.
 */
using System;
using System.Windows.Forms;
using EthernetTool.Language;

namespace EthernetTool
{
    /// <summary>
    /// 用户名和密码设置
    /// </summary>
    public partial class frmLogin : Form
    {
        LanguageManager languageManager = new LanguageManager();

        public frmLogin()
        {
            InitializeComponent();
        }

        private void frmLogin_Load(object sender, EventArgs e)
        {
            Text = languageManager.AllLangFun("lang_frmLogin");
            label1.Text = languageManager.AllLangFun("lang_label1");
            label2.Text = languageManager.AllLangFun("lang_label2");
            btnLogin.Text = languageManager.AllLangFun("lang_btnLogin");
            btnCancle.Text = languageManager.AllLangFun("lang_btnCancle");
            txtUserName.Text = MainForm.username;
            txtPwd.Text = MainForm.pwd;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // MainForm's fields are updated before the save call, so the new values take effect
            // even if saving fails.
            MainForm.username = txtUserName.Text;
            MainForm.pwd = txtPwd.Text;
            MainForm.configHelper.SaveLoginConfigAsync(MainForm.username, MainForm.pwd);
            // Setting DialogResult closes a modal form and becomes ShowDialog's return value.
            DialogResult = DialogResult.OK;
        }

        private void btnCancle_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
