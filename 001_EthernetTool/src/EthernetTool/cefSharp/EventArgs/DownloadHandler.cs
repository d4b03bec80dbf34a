/*
 * Handles downloads in the embedded browser without a save dialog. OnBeforeDownload saves to the
 * user's Downloads folder, or to the program's base directory when that folder is missing. It
 * keeps the suggested file name, numbers it so no existing file is overwritten, logs the target
 * and starts the download. OnDownloadUpdated logs completion or cancellation. All logging is
 * skipped while MainForm.serilogWrapper is null.
 */
using CefSharp;
using System;
using System.IO;

namespace EthernetTool.cefSharp.EventArgs
{
    /// <summary>
    /// 内置浏览器下载处理：保存到用户的下载文件夹（没有时保存到程序目录），并记录日志
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        void IDownloadHandler.OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            //下载文件夹
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            if (!Directory.Exists(folder))
            {
                folder = AppDomain.CurrentDomain.BaseDirectory;
            }

            //文件名：网页建议的文件名，同名文件已存在时加序号
            string fileName = Path.GetFileName(downloadItem.SuggestedFileName ?? "");
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = "download";
            }
            string path = Path.Combine(folder, fileName);
            // Example: if report.pdf exists, it tries "report (1).pdf", then "report (2).pdf", and
            // so on until the name is free.
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(fileName), i, Path.GetExtension(fileName)));
            }

            MainForm.serilogWrapper?.Information("开始下载：" + downloadItem.Url + " -> " + path, "DefaultInformation");
            // false asks for no save dialog, so the file goes straight to path.
            callback.Continue(path, false);
        }

        void IDownloadHandler.OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem)
        {
            // Progress updates that are neither complete nor cancelled are not logged.
            if (downloadItem.IsComplete)
            {
                MainForm.serilogWrapper?.Information("下载完成：" + downloadItem.FullPath + " (" + downloadItem.ReceivedBytes + " bytes)", "DefaultInformation");
            }
            else if (downloadItem.IsCancelled)
            {
                MainForm.serilogWrapper?.Information("下载失败：" + downloadItem.Url, "DefaultInformation");
            }
        }
    }
}
