/*
 * Wraps MessageBox so that each box takes its caption from the language entry lang_MsgInfo; the
 * owner overload offers OK and Cancel, the other offers OK only.
 */
using System.Windows.Forms;
using EthernetTool.Language;

namespace EthernetTool.Commn
{
    /// <summary>
    /// 提示框
    /// </summary>
    public static class MyMessageBox
    {
        private static LanguageManager languageManager = new LanguageManager();

        /// <summary>
        /// 确认提示框，返回OK或Cancel
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text)
        {
            // Closing this box without pressing a button returns Cancel, so callers can test for
            // OK alone.
            return MessageBox.Show(owner, text, languageManager.AllLangFun("lang_MsgInfo"), MessageBoxButtons.OKCancel);
        }

        /// <summary>
        /// 提示框
        /// </summary>
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text, languageManager.AllLangFun("lang_MsgInfo"));
        }
    }
}
