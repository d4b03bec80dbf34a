/*
 * Opens a URL with the platform's default handler: shell execution on Windows, xdg-open on Linux
 * and open on macOS. On any other platform nothing happens.
 */
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyroTo.Utils
{
    public static class BrowserExtension
    {
        public static void OpenBrowser(this string url)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Shell execution lets Windows pick the registered handler.
                Process.Start(new ProcessStartInfo(url)
                {
                    UseShellExecute = true,
                });
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                Process.Start("xdg-open", url);
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                Process.Start("open", url);
        }
    }
}
