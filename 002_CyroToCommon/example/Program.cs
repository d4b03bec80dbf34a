/*
 * Console example of the CyroTo library. It defines one AT command type, formats it with and
 * without arguments, and looks a command up by name and target. It then parses three device
 * replies, cleans a typed MAC string and builds a found-device record, printing each result.
 */
using System;
using System.Net;
using CyroTo.Models;
using CyroTo.Models.ATCommands;
using CyroTo.Utils;

namespace CyroTo.Example
{
    // One AT command of a device kind named "Module": AT+VER
    public class VerCommand : ATCommandInfo
    {
        /// <summary>
        /// The subclass supplies only these three overrides; ATCmdIndex.Get below is called with
        /// the same Name and Target pair.
        /// </summary>
        public override string Name => "VER";

        public override string CmdText => "AT+VER";

        public override string Target => "Module";
    }

    public static class Program
    {
        public static void Main()
        {
            // 20: format a command and find its class by name and target
            var ver = new VerCommand();
            Console.WriteLine($"ToCmd(1, \"a\"):  {TextUtil.ReplaceToEscapes(ver.ToCmd(1, "a"))}");
            Console.WriteLine($"ToCmd():        {TextUtil.ReplaceToEscapes(ver.ToCmd())}");
            ATCommandInfo found = ATCmdIndex.Get("VER", "Module");
            Console.WriteLine($"ATCmdIndex.Get: {found.GetType().Name} ({found.CmdText}@{found.Target})");

            // 21: parse the device's answers
            string cmd = ver.ToCmd();
            // The raw reply keeps its CR LF framing, and Success is passed as the expected result
            // type for the command just formatted.
            var query = ATCommandResult.ParseATResult(cmd, "\r\n+VER:1,2,3\r\n", ATCommandResultType.Success);
            Console.WriteLine($"+VER:1,2,3  ->  {query.Type} {query.CmdName} [{string.Join(" | ", query.QueryResults)}]");
            var ok = ATCommandResult.ParseATResult(cmd, "\r\nOK\r\n", ATCommandResultType.Success);
            Console.WriteLine($"OK          ->  {ok.Type}");
            // A +ERR reply is checked against the expected type Success; only the returned bool is
            // printed and the parsed value is discarded.
            bool parsed = ATCommandResult.TryParseATResult(cmd, "\r\n+ERR:5\r\n", ATCommandResultType.Success, out _);
            Console.WriteLine($"+ERR:5 as a success -> parsed: {parsed}");

            // 22: MAC strings as users type them
            string washed = TextUtil.WashingMacString("a4:5e-60 C1.d2:0F");
            // The input mixes colons, dashes, spaces, dots and letter case on purpose, to show
            // both the washed and the friendly form.
            Console.WriteLine($"washed: {washed}  friendly: {TextUtil.FriendlyMacAddress(washed)}");

            // 24: a device found by the search
            var dev = new DiscoveredDevice(IPAddress.Parse("198.51.100.7"), "a4-5e-60-c1-d2-0f", "SN0001", "Module-1", "V1.3.4");
            Console.WriteLine($"device: {dev.IP} {dev.MAC} id={dev.Id} {dev.Name} {dev.Ver}");
        }
    }
}
