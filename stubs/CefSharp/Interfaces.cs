// Stand-in for CefSharp (a renderer), not the real library: only what EthernetTool calls.
using System.Threading.Tasks;

namespace CefSharp
{
    public interface IWebBrowser { }

    public interface IBrowser
    {
        void CloseBrowser(bool forceClose);
    }

    public interface IBrowserHost
    {
        IRequestContext RequestContext { get; }
    }

    /// <summary>Holds the HTTP basic-auth credentials, per host.</summary>
    public interface IRequestContext
    {
        void ClearHttpAuthCredentials(ICompletionCallback callback = null);
        Task<bool> ClearHttpAuthCredentialsAsync();
    }

    public interface ICompletionCallback
    {
        void OnComplete();
    }

    public interface IRequestHandler
    {
        /// <summary>A page answered 401 with WWW-Authenticate: Basic. Return true and call
        /// callback.Continue (now or later) to retry once with those credentials; false cancels.</summary>
        bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy,
            string host, int port, string realm, string scheme, IAuthCallback callback);
    }

    public interface IAuthCallback
    {
        void Continue(string username, string password);
        void Cancel();
    }

    public enum CefJsDialogType { Alert, Confirm, Prompt }

    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType,
            string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
        bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string message, bool isReload, IJsDialogCallback callback);
        void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IJsDialogCallback
    {
        void Continue(bool success, string userInput);
    }

    public interface IDownloadHandler
    {
        /// <summary>A response came with Content-Disposition: attachment. Call
        /// callback.Continue(path, …) to have the bytes written to path; not calling it drops them.</summary>
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        /// <summary>Called once the file is written (IsComplete) or could not be (IsCancelled).</summary>
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem);
    }

    public interface IBeforeDownloadCallback
    {
        /// <summary>showDialog is ignored: the stand-in shows no save dialog.</summary>
        void Continue(string downloadPath, bool showDialog);
    }

    public class DownloadItem
    {
        public string Url { get; set; }
        public string SuggestedFileName { get; set; }
        public string MimeType { get; set; }
        public long TotalBytes { get; set; }
        public long ReceivedBytes { get; set; }
        public string FullPath { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
    }
}
