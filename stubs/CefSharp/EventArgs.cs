// Stand-in for CefSharp (a renderer), not the real library: only what EthernetTool calls.

namespace CefSharp
{
    public class FrameLoadStartEventArgs : System.EventArgs
    {
        public FrameLoadStartEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    /// <summary>HttpStatusCode is 0 when the page could not be fetched at all.</summary>
    public class FrameLoadEndEventArgs : System.EventArgs
    {
        public FrameLoadEndEventArgs(string url, int httpStatusCode) { Url = url; HttpStatusCode = httpStatusCode; }
        public string Url { get; }
        public int HttpStatusCode { get; set; }
    }

    public class LoadingStateChangedEventArgs : System.EventArgs
    {
        public LoadingStateChangedEventArgs(bool canReload) { CanReload = canReload; }
        public bool CanReload { get; }
    }

    public class StatusMessageEventArgs : System.EventArgs
    {
        public StatusMessageEventArgs(string value) { Value = value; }
        public string Value { get; }
    }
}
