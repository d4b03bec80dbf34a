/*
 * Provides one shared waiting dialog that runs an action in the background and shows its progress.
 * getLoading returns that form, building a new one when none exists or the last was disposed, and
 * SetExecuteMethod stores the action. When the form is shown, the action starts on a thread-pool
 * thread. The action can update the labels through SetCaptionAndDescription. On success it must
 * call CloseLoadingForm itself; the form closes on its own only if the action throws. Both of
 * those methods switch to the UI thread when called from elsewhere.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using EthernetTool.Language;

namespace EthernetTool
{
    /// <summary>
    /// 等待窗口：显示后执行指定方法
    /// </summary>
    public partial class FrmWaiting : Form
    {
        /// <summary>
        /// This is the single instance handed out by getLoading. CloseLoadingForm clears it, so the
        /// next call builds a fresh form.
        /// </summary>
        private static FrmWaiting loading;
        private Action executeMethod;
        LanguageManager languageManager = new LanguageManager();

        private FrmWaiting()
        {
            InitializeComponent();
            Text = languageManager.AllLangFun("lang_webWaitingCaption");
            lblCaption.Text = languageManager.AllLangFun("lang_webWaitingOpening");
            lblDescription.Text = "";
        }

        /// <summary>
        /// 获取等待窗口
        /// </summary>
        public static FrmWaiting getLoading()
        {
            if (loading == null || loading.IsDisposed)
            {
                loading = new FrmWaiting();
            }
            return loading;
        }

        /// <summary>
        /// 设置窗口显示后执行的方法
        /// </summary>
        public void SetExecuteMethod(Action method)
        {
            executeMethod = method;
        }

        /// <summary>
        /// 设置标题和描述
        /// </summary>
        public void SetCaptionAndDescription(string caption, string description)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling worker until the UI thread has set both labels.
                Invoke(new Action(() => SetCaptionAndDescription(caption, description)));
                return;
            }
            lblCaption.Text = caption;
            lblDescription.Text = description;
        }

        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        public void CloseLoadingForm()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(CloseLoadingForm));
                return;
            }
            // The field is cleared before Close so that a getLoading made after this never returns
            // the closing form.
            loading = null;
            Close();
        }

        private void FrmWaiting_Shown(object sender, EventArgs e)
        {
            if (executeMethod != null)
            {
                //方法出错时也关闭等待窗口
                Task.Run(executeMethod).ContinueWith(t => CloseLoadingForm(), TaskContinuationOptions.OnlyOnFaulted);
            }
        }
    }
}
