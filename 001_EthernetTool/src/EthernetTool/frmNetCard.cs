/*
 * Dialog that lists the IPv4 adapters from AdaptersHelper by their description and preselects the
 * first. On OK it passes the chosen description to MainForm.NetworkSelect and closes with OK.
 */
using System;
using System.Windows.Forms;
using EthernetTool.Commn;
using EthernetTool.Language;

namespace EthernetTool
{
    /// <summary>
    /// 选择网卡
    /// </summary>
    public partial class frmNetCard : Form
    {
        LanguageManager languageManager = new LanguageManager();

        public frmNetCard()
        {
            InitializeComponent();
        }

        private void frmNetCard_Load(object sender, EventArgs e)
        {
            Text = languageManager.AllLangFun("lang_frmNetCard");
            lblNetCardSelect.Text = languageManager.AllLangFun("lang_lblNetCardSelect");
            btnOK.Text = languageManager.AllLangFun("lang_btnLogin");
            btnCancle.Text = languageManager.AllLangFun("lang_btnCancle");
            // The list is cleared before filling, so loading the form again does not duplicate
            // entries.
            cmbNetCard.Items.Clear();
            foreach (var adapter in AdaptersHelper.GetAdapters())
            {
                cmbNetCard.Items.Add(adapter.Description);
            }
            if (cmbNetCard.Items.Count > 0)
            {
                cmbNetCard.SelectedIndex = 0;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // With no adapters the list stays empty and OK only shows a message, leaving the
            // dialog open.
            if (cmbNetCard.SelectedItem == null)
            {
                MyMessageBox.Show(languageManager.AllLangFun("lang_msg_selectNetcardPos"));
                return;
            }
            // MainForm receives the description text, not the InterfaceIndex.
            MainForm.NetworkSelect(cmbNetCard.SelectedItem.ToString());
            DialogResult = DialogResult.OK;
        }

        private void btnCancle_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
