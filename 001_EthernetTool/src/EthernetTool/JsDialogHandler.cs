/*
 * Intercepts JavaScript dialogs from a CefSharp browser and shows them as WinForms message boxes,
 * with captions taken from the language manager. Page messages containing either of two completion
 * phrases also update a label on its own thread. Leave-page prompts are always accepted without
 * asking.
 */
using CefSharp;
using EthernetTool.Language;
using System;
using System.Windows.Forms;

namespace EthernetTool
{
    public class JsDialogHandler : IJsDialogHandler
    {
        /// <summary>
        /// Label that is updated when a page message matches a completion phrase; it is supplied by
        /// the constructor.
        /// </summary>
        private Label _label;
        LanguageManager languageManager = new LanguageManager();

        public JsDialogHandler(Label label)
        {
            _label = label;
        }
        bool IJsDialogHandler.OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            #region 浏览器弹出消息

            if (messageText.Contains("complete the upgrade"))
            {
                // Invoke runs the text change on the label's owning thread, because this handler
                // may be called from another thread.
                _label.Invoke(new Action(() => { _label.Text = languageManager.AllLangFun("lang_Refreshed"); }));
            }
            else if (messageText.Contains("固件下载成功"))
            {
                _label.Invoke(new Action(() => { _label.Text = languageManager.AllLangFun("lang_Refreshed"); }));
            }
            #endregion

            switch (dialogType)
            {
                case CefJsDialogType.Alert:
                    MessageBox.Show(messageText, languageManager.AllLangFun("lang_MsgInfo"));
                    // The alert has already been shown here, so the message is suppressed and
                    // false is returned to keep CEF from showing its own dialog.
                    suppressMessage = true;
                    return false;
                case CefJsDialogType.Confirm:
                    // The Yes or No answer is passed to the callback. Returning true tells CEF
                    // that this handler owns the dialog.
                    if (MessageBox.Show(messageText, languageManager.AllLangFun("lang_MsgInfo"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        callback.Continue(true, string.Empty);
                        suppressMessage = false;
                        return true;
                    }
                    else
                    {
                        callback.Continue(false, string.Empty);
                        suppressMessage = false;
                        return true;
                    }
                case CefJsDialogType.Prompt:
                    // Prompts only get a notice. The break leads to the final return false, so the
                    // dialog is not handled here.
                    MessageBox.Show(languageManager.AllLangFun("lang_MsgNoSu"), languageManager.AllLangFun("lang_MsgInfo"));
                    break;
            }

            return false;//Same as not handling the event. JSDialogHandler.OnJSDialog will take care of the dialog.
        }

        bool IJsDialogHandler.OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string message, bool isReload, IJsDialogCallback callback)
        {
            //不弹出离开页面的提示，直接允许离开
            callback.Continue(true, string.Empty);
            // Continue(true) together with true allows the page to unload with no prompt.
            return true;
        }

        void IJsDialogHandler.OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

        void IJsDialogHandler.OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
        }

    }
}
