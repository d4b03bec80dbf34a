// Stand-in for CefSharp (a renderer), not the real library: fetches pages over HTTP and shows their text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    /// <summary>
    /// Loads a URL off the UI thread, answers HTTP basic auth through RequestHandler, shows the
    /// page's text (a double click on a link's line follows it), hands inline-script alert()/confirm()
    /// to JsDialogHandler and attachments to DownloadHandler. Load events are raised on the loading
    /// thread, dialogs on the UI thread.
    /// </summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        /// <summary>
        /// Page content appears as plain text in this read-only TextBox, where CefSharp renders the
        /// page with Chromium.
        /// </summary>
        private readonly TextBox view = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private readonly Browser browser;
        private string address;
        private volatile string source = "";
        private volatile Dictionary<string, string> links = new Dictionary<string, string>(); // link text -> href
        private int loadId;
        private volatile bool closed;

        public ChromiumWebBrowser(string address)
        {
            this.address = address;
            browser = new Browser(this);
            Controls.Add(view);
            view.MouseDoubleClick += (s, e) => FollowLink();
        }

        public IRequestHandler RequestHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;

        public IBrowser GetBrowser() => browser;
        public IBrowserHost GetBrowserHost() => browser;

        /// <summary>The source of the last page loaded; "" after a failed load.</summary>
        public Task<string> GetSourceAsync() => Task.FromResult(source);

        public void Load(string url)
        {
            if (closed) return;
            address = url;
            int id = Interlocked.Increment(ref loadId);
            Task.Run(() => Navigate(url, id));
        }

        /// <summary>Shows the page source in a small window.</summary>
        public void ShowDevTools()
        {
            // CefSharp opens Chromium's DevTools here; this stub only lists the last loaded
            // source, with line ends turned into CRLF.
            var text = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false,
                Font = new Font(FontFamily.GenericMonospace, 9), Text = Regex.Replace(source, "\r?\n", "\r\n")
            };
            var form = new Form { Text = "DevTools - " + address, Width = 720, Height = 480 };
            form.Controls.Add(text);
            form.Shown += (s, e) => text.Select(0, 0);
            form.Show(FindForm());
        }

        private void Close()
        {
            closed = true;
            Interlocked.Increment(ref loadId); // drops the result of a load still running
        }

        // fills the control by hand: Mono keeps a docked multiline TextBox one line high inside a plain Control
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            view.Bounds = ClientRectangle;
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            if (loadId == 0 && !string.IsNullOrEmpty(address)) Load(address);
        }

        private void Navigate(string url, int id)
        {
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
            StatusMessage?.Invoke(this, new StatusMessageEventArgs("Loading " + url));
            string frameUrl = url, html = "", status;
            int code = 0;
            try
            {
                var uri = new Uri(url.Contains("://") ? url : "http://" + url);
                frameUrl = uri.AbsoluteUri;
                var r = Fetch(uri, browser.Get(uri.Host));
                if (r.Code == 401 && r.Realm != null)
                {
                    var credential = AskCredentials(uri, r.Realm);
                    if (credential != null) r = Fetch(uri, credential);
                }
                if (r.Attachment != null)
                {
                    if (id == Volatile.Read(ref loadId) && !closed) Download(uri, r);
                    LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
                    StatusMessage?.Invoke(this, new StatusMessageEventArgs("Download " + r.Attachment));
                    return;
                }
                code = r.Code;
                html = code == 401 ? "" : r.Body;
                status = code + " " + r.Reason;
            }
            catch (Exception ex)
            {
                status = "Load failed: " + ex.Message;
            }
            if (id != Volatile.Read(ref loadId) || closed) return; // a newer Load() took over
            source = html;
            links = Links(frameUrl, html);
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(frameUrl));
            OnUi(() => view.Text = ToText(html));
            // No JavaScript runs in this stub, unlike CefSharp, so scripts that build or change
            // the page have no effect; only literal-string alert and confirm calls are found by
            // pattern.
            ShowScriptDialogs(frameUrl, html);
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(frameUrl, code));
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            StatusMessage?.Invoke(this, new StatusMessageEventArgs(status));
        }

        private sealed class Response
        {
            public int Code;
            public string Reason, Body, Realm, Attachment, MimeType;
            public byte[] Bytes;
        }

        private static Response Fetch(Uri uri, NetworkCredential credential)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Proxy = null; // direct: the devices are on the local network
            request.Timeout = 15000;
            if (credential != null)
                request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password));
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response is HttpWebResponse) { response = (HttpWebResponse)ex.Response; }
            using (response)
            using (var body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                var r = new Response { Code = (int)response.StatusCode, Reason = response.StatusDescription, Bytes = body.ToArray(), MimeType = response.ContentType };
                string auth = response.Headers[HttpResponseHeader.WwwAuthenticate] ?? "";
                if (auth.StartsWith("Basic", StringComparison.OrdinalIgnoreCase)) r.Realm = Find(auth, "realm=\"?([^\",]*)") ?? "";
                string disposition = response.Headers["Content-Disposition"] ?? "";
                if (disposition.TrimStart().StartsWith("attachment", StringComparison.OrdinalIgnoreCase))
                    r.Attachment = Find(disposition, "filename=\"?([^\";]+)") ?? Path.GetFileName(uri.LocalPath);
                Encoding encoding = Encoding.UTF8;
                try { encoding = Encoding.GetEncoding(Find(response.ContentType ?? "", "charset=\"?([\\w.:-]+)") ?? "utf-8"); }
                catch (ArgumentException) { }
                r.Body = encoding.GetString(r.Bytes);
                return r;
            }
        }

        private static string Find(string text, string pattern)
        {
            var m = Regex.Match(text, pattern, RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        private NetworkCredential AskCredentials(Uri uri, string realm)
        {
            var handler = RequestHandler;
            var callback = new AuthCallback();
            string origin = uri.GetLeftPart(UriPartial.Authority) + "/";
            if (handler == null || !handler.GetAuthCredentials(this, browser, origin, false, uri.Host, uri.Port, realm, "basic", callback))
                return null;
            callback.Done.Wait(TimeSpan.FromMinutes(1));
            if (callback.Credential != null) browser.Put(uri.Host, callback.Credential);
            return callback.Credential;
        }

        private void ShowScriptDialogs(string url, string html)
        {
            var handler = JsDialogHandler;
            if (handler == null) return;
            var options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
            foreach (Match script in Regex.Matches(html, @"<script(?![^>]*\bsrc\s*=)[^>]*>(.*?)</script\s*>", options))
                foreach (Match call in Regex.Matches(script.Groups[1].Value, @"\b(alert|confirm)\s*\(\s*(['""])((?:\\.|(?!\2).)*)\2"))
                {
                    var type = call.Groups[1].Value == "alert" ? CefJsDialogType.Alert : CefJsDialogType.Confirm;
                    string text = call.Groups[3].Value;
                    try { text = Regex.Unescape(text); } catch (ArgumentException) { }
                    OnUi(() =>
                    {
                        bool suppressMessage = false;
                        // The handler's return value, suppressMessage and the callback are all
                        // ignored: when the handler returns false, CefSharp shows its default
                        // dialog, but this stub shows nothing.
                        handler.OnJSDialog(this, browser, url, type, text, "", new JsDialogCallback(), ref suppressMessage);
                    });
                }
        }

        /// <summary>The page's links, by their text as shown.</summary>
        private static Dictionary<string, string> Links(string url, string html)
        {
            var found = new Dictionary<string, string>();
            foreach (Match a in Regex.Matches(html, @"<a\b[^>]*\bhref\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
                found[ToText(a.Groups[2].Value)] = new Uri(new Uri(url), WebUtility.HtmlDecode(a.Groups[1].Value)).AbsoluteUri;
            return found;
        }

        /// <summary>A double click on a link's line follows it, as a click on the link does in a browser.</summary>
        private void FollowLink()
        {
            int line = view.Text.Substring(0, view.SelectionStart).Split('\n').Length - 1; // Mono's GetLineFromCharIndex counts from 1
            if (line < view.Lines.Length && links.TryGetValue(view.Lines[line], out var href)) Load(href);
        }

        /// <summary>The page's text: scripts and styles dropped, tags stripped, entities decoded.</summary>
        private static string ToText(string html)
        {
            var options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
            string text = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>|<!--.*?-->", "", options);
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|li|h\d|title|table)\s*>", "\n", options);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", " "));
            var lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string trimmed = Regex.Replace(line, @"\s+", " ").Trim();
                if (trimmed.Length > 0) lines.Add(trimmed);
            }
            return string.Join("\r\n", lines);
        }

        private void Download(Uri uri, Response r)
        {
            var handler = DownloadHandler;
            if (handler == null) return;
            var item = new DownloadItem { Url = uri.AbsoluteUri, SuggestedFileName = r.Attachment, MimeType = r.MimeType, TotalBytes = r.Bytes.Length };
            handler.OnBeforeDownload(this, browser, item, new DownloadCallback(path =>
            {
                if (string.IsNullOrEmpty(path)) return;
                if (Directory.Exists(path)) path = Path.Combine(path, item.SuggestedFileName);
                try
                {
                    File.WriteAllBytes(path, r.Bytes);
                    item.FullPath = path;
                    item.ReceivedBytes = r.Bytes.Length;
                    item.IsComplete = true;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
                {
                    item.IsCancelled = true;
                }
                // Raised once, after the whole body was already fetched and written; CefSharp
                // reports progress over several calls while bytes arrive. An empty path never
                // reaches this call.
                handler.OnDownloadUpdated(this, browser, item);
            }));
        }

        /// <summary>Runs on the UI thread and waits for it; skipped once the control is gone.</summary>
        private void OnUi(Action action)
        {
            try
            {
                if (IsDisposed) return;
                if (InvokeRequired) Invoke(action); else action();
            }
            catch (InvalidOperationException) { } // disposed meanwhile
        }

        private sealed class Browser : IBrowser, IBrowserHost, IRequestContext
        {
            private readonly ChromiumWebBrowser owner;
            private readonly Dictionary<string, NetworkCredential> credentials = new Dictionary<string, NetworkCredential>(StringComparer.OrdinalIgnoreCase);

            public Browser(ChromiumWebBrowser owner) { this.owner = owner; }

            public IRequestContext RequestContext => this;

            /// <summary>
            /// forceClose is ignored and the control stays on screen: this stub only refuses later
            /// loads and drops a running one, whereas CefSharp closes the browser.
            /// </summary>
            public void CloseBrowser(bool forceClose) => owner.Close();

            public NetworkCredential Get(string host) { lock (credentials) return credentials.TryGetValue(host, out var c) ? c : null; }
            public void Put(string host, NetworkCredential c) { lock (credentials) credentials[host] = c; }

            public void ClearHttpAuthCredentials(ICompletionCallback callback = null)
            {
                lock (credentials) credentials.Clear();
                callback?.OnComplete();
            }

            public Task<bool> ClearHttpAuthCredentialsAsync()
            {
                ClearHttpAuthCredentials();
                return Task.FromResult(true);
            }
        }

        private sealed class AuthCallback : IAuthCallback
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public NetworkCredential Credential;
            public void Continue(string username, string password) { Credential = new NetworkCredential(username, password); Done.Set(); }
            public void Cancel() => Done.Set();
        }

        private sealed class JsDialogCallback : IJsDialogCallback
        {
            public void Continue(bool success, string userInput) { } // no script runs after the dialog
        }

        private sealed class DownloadCallback : IBeforeDownloadCallback
        {
            private readonly Action<string> onContinue;
            public DownloadCallback(Action<string> onContinue) { this.onContinue = onContinue; }
            public void Continue(string downloadPath, bool showDialog) => onContinue(downloadPath);
        }
    }

    public static class ControlExtensions
    {
        /// <summary>Runs action on the control's UI thread (posted when called from another thread).</summary>
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            if (control.IsDisposed) return;
            if (control.InvokeRequired) control.BeginInvoke(action); else action();
        }
    }
}
