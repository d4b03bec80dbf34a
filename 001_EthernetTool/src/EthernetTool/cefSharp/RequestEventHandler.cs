/*
 * Answers HTTP Basic challenges in the embedded browser with MainForm.username and MainForm.pwd,
 * but only for a non-proxy challenge from MainForm.currentWebPageHost. Before answering it shows
 * the localized "opening" text in the status label given to the constructor. Every other challenge
 * returns false and is left unanswered.
 */
using CefSharp;
using EthernetTool.Language;
using System;
using System.Windows.Forms;

namespace EthernetTool.cefSharp
{
    /// <summary>
    /// 内置浏览器请求处理：设备网页要求 HTTP Basic 认证时，用保存的用户名和密码回答
    /// </summary>
    public class RequestEventHandler : IRequestHandler
    {
        private Label _label;
        LanguageManager languageManager = new LanguageManager();

        public RequestEventHandler(Label label)
        {
            _label = label;
        }

        bool IRequestHandler.GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            //只回答所打开设备网页的Basic认证，代理认证和其他主机不处理
            if (isProxy || !string.Equals(scheme, "basic", StringComparison.OrdinalIgnoreCase) || host != MainForm.currentWebPageHost)
            {
                return false;
            }

            #region 状态栏显示网页正在打开
            Action showOpening = () =>
            {
                _label.Text = languageManager.AllLangFun("lang_webWaitingOpening");
                _label.Visible = true;
            };
            // The handler may run on a thread other than the one that owns the label, so the
            // update is marshalled there and waited for.
            if (_label.InvokeRequired)
            {
                _label.Invoke(showOpening);
            }
            else
            {
                showOpening();
            }
            #endregion

            // Credentials are given at once, before returning true.
            callback.Continue(MainForm.username, MainForm.pwd);
            return true;
        }
    }
}
