// Stand-in for an Ethernet serial module (the device EthernetTool configures); not part of the product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace DeviceStandIn
{
    /// <summary>
    /// One module: its state, its factory defaults and the services that answer for it.
    /// </summary>
    public class Module
    {
        static readonly object LogLock = new object();
        readonly object stateLock = new object();

        public DeviceState Defaults;
        public DeviceState State;
        public bool SearchBinary = true;
        public bool SearchJson;
        public string OutDir = "device-out";
        public WebServer Web;

        public static void Log(string line)
        {
            lock (LogLock)
            {
                Console.Out.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + line);
                Console.Out.Flush();
            }
        }

        public DeviceState Snapshot()
        {
            lock (stateLock)
            {
                return State.Clone();
            }
        }

        /// <summary>Runs a change of the state (null = done, else why not); the web page follows its port.</summary>
        public string Change(Func<DeviceState, string> change)
        {
            string error;
            lock (stateLock)
            {
                error = change(State);
            }
            if (error == null)
            {
                Web.Start(Snapshot().WebPort);
            }
            return error;
        }

        public void FactoryReset() => Change(s => { State = Defaults.Clone(); return null; });
    }

    public static class Program
    {
        const string Usage = "options: --ip A --mask A --gateway A --dhcp --web-port N --user U --password P --name N --mac M\n" +
                             "         --version N --flag F --web-addr 0x.. --para-addr 0x.. --search binary|json|both --out DIR";

        public static int Main(string[] args)
        {
            var module = new Module();
            var s = new DeviceState();
            string search = "binary";
            var options = new Dictionary<string, Action<string>>
            {
                ["--ip"] = v => s.Ip = Address(v),
                ["--mask"] = v => s.Mask = Address(v),
                ["--gateway"] = v => s.Gateway = Address(v),
                ["--web-port"] = v => s.WebPort = int.Parse(v),
                ["--user"] = v => s.User = v,
                ["--password"] = v => s.Password = v,
                ["--name"] = v => s.Name = v,
                ["--mac"] = v => s.Mac = DeviceState.ParseMac(v) ?? throw new ArgumentException($"bad MAC {v}"),
                ["--version"] = v => s.Version = ushort.Parse(v),
                ["--flag"] = v => s.Flag = v,
                ["--web-addr"] = v => s.WebAddr = v,
                ["--para-addr"] = v => s.ParaAddr = v,
                ["--search"] = v => search = v == "binary" || v == "json" || v == "both" ? v : throw new ArgumentException($"bad --search {v}"),
                ["--out"] = v => module.OutDir = v,
            };
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "--dhcp")
                    {
                        s.Dhcp = true;
                    }
                    else if (options.TryGetValue(args[i], out var set) && i + 1 < args.Length)
                    {
                        set(args[++i]);
                    }
                    else
                    {
                        throw new ArgumentException($"unknown option or missing value: {args[i]}");
                    }
                }
                string error = s.Apply(s.Dhcp, s.Ip, s.Mask, s.Gateway, s.WebPort);
                if (error != null)
                {
                    throw new ArgumentException(error);
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                Console.Error.WriteLine(ex.Message + "\n" + Usage);
                return 2;
            }

            module.Defaults = s;
            module.State = s.Clone();
            module.SearchBinary = search != "json";
            module.SearchJson = search != "binary";
            module.OutDir = Path.GetFullPath(module.OutDir);
            module.Web = new WebServer(module);
            Module.Log($"device {s.Name} mac {s.MacText} {s} version {s.Version} flag {s.Flag} web {s.WebAddr} " +
                       $"para {s.ParaAddr} search {search} out {module.OutDir}");
            new UdpProtocol(module).Start(1901);
            new UdpProtocol(module).Start(1566);
            new Upgrade(module).Start();
            module.Web.Start(s.WebPort);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static IPAddress Address(string text) => DeviceState.ParseIp(text) ?? throw new ArgumentException($"bad address {text}");
    }
}
