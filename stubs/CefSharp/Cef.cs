// Stand-in for CefSharp (a renderer), not the real library: only what EthernetTool calls.

namespace CefSharp
{
    /// <summary>Start-up calls. The stand-in has no Chromium process, so they only answer.</summary>
    public static class Cef
    {
        public static void EnableHighDPISupport() { }

        /// <summary>-1: this is the browser process itself (no sub-process to run).</summary>
        public static int ExecuteProcess() => -1;

        public static bool Initialize(CefSettings settings) => true;
    }

    /// <summary>Kept for the caller; the stand-in caches nothing on disk.</summary>
    public class CefSettings
    {
        public string CachePath { get; set; }
        public string Locale { get; set; }
    }
}
