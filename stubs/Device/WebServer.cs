// Stand-in for an Ethernet serial module (the device EthernetTool configures); not part of the product.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace DeviceStandIn
{
    /// <summary>
    /// The module's web page: plain HTTP/1.1 with basic auth, one request per connection.
    /// </summary>
    public class WebServer
    {
        readonly Module module;
        readonly object gate = new object();
        TcpListener listener;
        int port;

        public WebServer(Module module)
        {
            this.module = module;
        }

        /// <summary>Listens on the port; a new port replaces the old listener.</summary>
        public void Start(int newPort)
        {
            lock (gate)
            {
                if (listener != null && port == newPort)
                {
                    return;
                }
                listener?.Stop();
                listener = new TcpListener(IPAddress.Any, newPort);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                try
                {
                    listener.Start();
                }
                catch (SocketException ex)
                {
                    Module.Log($"web: cannot listen on port {newPort}: {ex.Message}");
                    listener = null;
                    return;
                }
                Module.Log($"web: listening on port {newPort}" + (port != 0 ? $" (was {port})" : ""));
                port = newPort;
                var current = listener;
                new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient client;
                        try
                        {
                            client = current.AcceptTcpClient();
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        ThreadPool.QueueUserWorkItem(_ => Serve(client));
                    }
                }) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 5000;
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    for (int b; head.Length < 16384 && !head.ToString().EndsWith("\r\n\r\n") && (b = stream.ReadByte()) >= 0;)
                    {
                        head.Append((char)b);
                    }
                    var lines = head.ToString().Split("\r\n");
                    var request = lines[0].Split(' ');
                    string authorization = Array.Find(lines, l => l.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase));
                    if (request.Length >= 2)
                    {
                        Answer(stream, request[0], request[1], authorization?.Substring(14).Trim(), client.Client.RemoteEndPoint);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException)
                {
                    Module.Log($"HTTP connection failed: {ex.Message}");
                }
            }
        }

        void Answer(Stream stream, string method, string path, string authorization, EndPoint from)
        {
            var s = module.Snapshot();
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(s.User + ":" + s.Password));
            string status = "200 OK", type = "text/html", extra = "", body;
            if (authorization != expected)
            {
                status = "401 Unauthorized";
                extra = $"WWW-Authenticate: Basic realm=\"{s.Name}\"\r\n";
                body = "<html><body><h1>401 Unauthorized</h1></body></html>\n";
            }
            else if (method == "GET" && path == "/")
            {
                body = Page(s);
            }
            else if (method == "GET" && path == "/download")
            {
                type = "text/plain";
                extra = "Content-Disposition: attachment; filename=\"config.txt\"\r\n";
                body = $"name={s.Name}\r\nmac={s.MacText}\r\nmode={s.Mode}\r\nip={s.Ip}\r\nmask={s.Mask}\r\n" +
                       $"gateway={s.Gateway}\r\nweb_port={s.WebPort}\r\nversion={s.Version}\r\nflag={s.Flag}\r\n";
            }
            else
            {
                status = "404 Not Found";
                body = "<html><body><h1>404 Not Found</h1></body></html>\n";
            }
            var content = Encoding.UTF8.GetBytes(body);
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}; charset=utf-8\r\n" +
                                                 $"Content-Length: {content.Length}\r\n{extra}Connection: close\r\n\r\n"));
            stream.Write(content);
            Module.Log($"HTTP {method} {path} from {from} {status.Split(' ')[0]} ({content.Length} bytes)");
        }

        static string Page(DeviceState s)
        {
            string name = WebUtility.HtmlEncode(s.Name);
            string rows = "";
            foreach (var (label, value) in new[] { ("MAC", s.MacText), ("IP mode", s.Mode), ("IP", s.Ip.ToString()),
                         ("Subnet mask", s.Mask.ToString()), ("Gateway", s.Gateway.ToString()),
                         ("Web port", s.WebPort.ToString()), ("Version", s.Version.ToString()) })
            {
                rows += $"<tr><td>{label}</td><td>{WebUtility.HtmlEncode(value)}</td></tr>\n";
            }
            string greeting = JsonConvert.ToString($"{s.Name} version {s.Version}: page loaded").Replace("<", "\\u003c");
            return $"<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>{name}</title></head>\n<body>\n" +
                   $"<h1>{name}</h1>\n<table>\n{rows}</table>\n<p><a href=\"/download\">Download settings (config.txt)</a></p>\n" +
                   $"<script>\nwindow.onload = function () {{ alert({greeting}); }};\n</script>\n</body>\n</html>\n";
        }
    }
}
