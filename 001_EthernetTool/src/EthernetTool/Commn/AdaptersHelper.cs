/*
 * Windows network-interface helpers: listing IPv4-capable adapters, capturing the text printed by
 * arp -a, adding and removing extra IPv4 addresses through iphlpapi, and probing for a free UDP
 * port. GetAdapters supplies the InterfaceIndex that AddIpAddressToInterface takes. The NTEContext
 * returned by that add is the only handle DeleteIpAddressToInterface needs, so a caller must keep
 * it, as TemporaryIP pairs it with the address, to undo the change. Both iphlpapi wrappers return
 * the Win32 status code unchanged, where zero means success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace EthernetTool.Commn
{
    /// <summary>
    /// 网卡信息
    /// </summary>
    public class AdapterInfo
    {
        public string Description { get; set; }
        public int InterfaceIndex { get; set; }
    }

    /// <summary>
    /// 添加的临时IP
    /// </summary>
    public class TemporaryIP
    {
        public string devIp { get; set; }
        public uint NTEContext { get; set; }
    }

    /// <summary>
    /// 网卡操作
    /// </summary>
    public static class AdaptersHelper
    {
        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint AddIPAddress(uint Address, uint IpMask, int IfIndex, out uint NTEContext, out uint NTEInstance);

        [DllImport("iphlpapi.dll", SetLastError = true)]
        private static extern uint DeleteIPAddress(uint NTEContext);

        /// <summary>
        /// 获取启用IPv4的网卡
        /// </summary>
        public static List<AdapterInfo> GetAdapters()
        {
            List<AdapterInfo> adapters = new List<AdapterInfo>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Loopback adapters and adapters without IPv4 are skipped; adapters that are down
                // are still listed, since OperationalStatus is not checked.
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || !adapter.Supports(NetworkInterfaceComponent.IPv4))
                {
                    continue;
                }
                // GetIPv4Properties cannot be null here because IPv4 support was checked above;
                // its Index is the interface number AddIPAddress expects as IfIndex.
                adapters.Add(new AdapterInfo()
                {
                    Description = adapter.Description,
                    InterfaceIndex = adapter.GetIPProperties().GetIPv4Properties().Index
                });
            }
            return adapters;
        }

        /// <summary>
        /// arp -a 的结果
        /// </summary>
        public static string GetARPResult()
        {
            try
            {
                // UseShellExecute must be false for RedirectStandardOutput to work; CreateNoWindow
                // keeps a console window from flashing up.
                using (Process process = Process.Start(new ProcessStartInfo("arp", "-a")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                }))
                {
                    // The output is read to the end before WaitForExit, because waiting first can
                    // block forever once the child fills the pipe buffer.
                    string result = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return result;
                }
            }
            catch
            {
                // Any failure to start arp gives an empty string, which callers cannot tell apart
                // from an empty table.
                return "";
            }
        }

        /// <summary>
        /// 网卡添加IP
        /// </summary>
        public static uint AddIpAddressToInterface(string ipAddress, string subnetMask, int interfaceIndex, out uint NTEContext, out uint NTEInstance)
        {
            uint address = BitConverter.ToUInt32(IPAddress.Parse(ipAddress).GetAddressBytes(), 0);
            uint mask = BitConverter.ToUInt32(IPAddress.Parse(subnetMask).GetAddressBytes(), 0);
            return AddIPAddress(address, mask, interfaceIndex, out NTEContext, out NTEInstance);
        }

        /// <summary>
        /// 删除网卡添加的IP
        /// </summary>
        public static uint DeleteIpAddressToInterface(uint NTEContext)
        {
            return DeleteIPAddress(NTEContext);
        }
    }

    /// <summary>
    /// 端口
    /// </summary>
    public static class IPAndPortHelper
    {
        /// <summary>
        /// 从startPort起第一个可用的UDP端口
        /// </summary>
        public static int GetFirstAvailablePort(int startPort)
        {
            // MaxPort is 65535 and the test is strict, so 65535 itself is never tried. For
            // example, with startPort 5000 and 5000 already bound, the next port tried is 5001.
            for (int port = startPort; port < IPEndPoint.MaxPort; port++)
            {
                try
                {
                    // The port is bound and released at once, so it is known free only at that
                    // moment; another socket may take it before the caller binds.
                    new System.Net.Sockets.UdpClient(port).Close();
                    return port;
                }
                catch (System.Net.Sockets.SocketException)
                {
                }
            }
            // -1 when every port tried was in use, or when startPort is already 65535 or more.
            return -1;
        }
    }
}
