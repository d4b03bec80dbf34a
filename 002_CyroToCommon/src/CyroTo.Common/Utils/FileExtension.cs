/*
 * Opens a file with its associated application on Windows. When asked to wait, it returns the exit
 * code of the launched process. Other platforms throw PlatformNotSupportedException.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CyroTo.Utils
{
    public static class FileExtension
    {
        public static int OpenFile(string file, bool wait)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // Shell execution lets a document path be started, not only an executable.
                using (Process p = Process.Start(new ProcessStartInfo(file)
                {
                    CreateNoWindow = false,
                    UseShellExecute = true,
                }))
                {
                    // no process when the file went to an application already running
                    if (wait && p != null)
                    {
                        p.WaitForExit();
                        return p.ExitCode;
                    }
                }

                // Returned when not waiting or when no new process was started.
                return 0;
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                throw new PlatformNotSupportedException("Linux");
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                throw new PlatformNotSupportedException("OSX");
            }

            // Any other OS is named by its description in the exception.
            throw new PlatformNotSupportedException(RuntimeInformation.OSDescription);
        }
    }
}
