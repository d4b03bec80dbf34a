/*
 * Checks DataTypeConversion's helpers and the command frame MainForm builds. It covers LRC, hex
 * and text conversions, the reversed octet order of addresses in the parameter block, and the
 * first-three-octet comparison. The frame test reaches the private SendFormat overloads through
 * reflection on a running main form.
 */
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using EthernetTool.Commn;
using Xunit;

namespace EthernetTool.Tests
{
    /// <summary>The rules the device jobs rest on: LRC, the parameter block's byte order, hex and IP conversions.</summary>
    public class ConversionTests
    {
        [Theory]
        [InlineData("", 0x00)]
        [InlineData("01 02", 0xFD)]
        [InlineData("FF 13 03 80", 0x6B)]
        public void LrcBringsTheSumToZero(string hex, int lrc)
        {
            // The LRC is the byte that brings the sum to zero modulo 256. For 01 02 the sum is 3,
            // and 3+0xFD=0x100. For FF 13 03 80 the sum is 405, which is 149 mod 256, and
            // 256-149=107=0x6B. An empty array gives 0.
            Assert.Equal((byte)lrc, DataTypeConversion.LRC(DataTypeConversion.HexStringToByteArray(hex)));
        }

        [Theory]
        [InlineData(0x03, 0, "FF 13 03 ")]
        [InlineData(0x05, 67, "FF 56 05 ")]
        public void CommandsCarryMacUserPasswordBlockAndACheckingLrc(byte cmd, int length, string head)
        {
            var form = Ui.StartMainForm();
            var block = Enumerable.Range(1, length).Select(i => (byte)i).ToArray();
            // The shorter SendFormat overload, which takes no block or length, is picked by its
            // argument count.
            var args = length == 0 ? new object[] { "02 00 5E 10 00 2A", cmd, "admin", "pw" }
                : new object[] { "02 00 5E 10 00 2A", cmd, "admin", "pw", block, length };
            var sent = (byte[])typeof(MainForm).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                .Single(m => m.Name == "SendFormat" && m.GetParameters().Length == args.Length).Invoke(form, args);
            // The frame holds three head bytes, six MAC bytes, user and password in six
            // zero-padded bytes each, then the block and one LRC byte, giving 21+length+1. The
            // second head byte equals the total minus three: 0x13=19 for 22 bytes and 0x56=86 for
            // 89.
            Assert.Equal(22 + length, sent.Length);
            Assert.Equal(head + "02 00 5E 10 00 2A 61 64 6D 69 6E 00 70 77 00 00 00 00 ",
                DataTypeConversion.ByteToHexStr(sent.Take(21).ToArray()));
            Assert.Equal(block, sent.Skip(21).Take(length));
            // Because the last byte is the LRC over all the others, the whole frame sums to 0 mod
            // 256.
            Assert.Equal(0, sent.Sum(b => b) % 256);
        }

        [Theory]
        [InlineData("198.51.100.254")]
        [InlineData("255.255.0.0")]
        public void ParameterBlockAddressesReadBackAsBtnSetWroteThem(string ip)
        {
            // btnSet writes GetAddressBytes().Reverse(); the read takes them with IP_MSB_First = true
            var written = IPAddress.Parse(ip).GetAddressBytes().Reverse().ToArray();
            // Read MSB-first, the reversed bytes give back the original dotted address; read the
            // other way, the octets come out in reverse order.
            Assert.Equal(ip, DataTypeConversion.byteArryToIP(written, true));
            Assert.Equal(string.Join(".", ip.Split('.').Reverse()), DataTypeConversion.byteArryToIP(written, false));
        }

        [Fact]
        public void HexConversionsGoBothWays()
        {
            Assert.Equal("FF 24 01 ", DataTypeConversion.ByteToHexStr(new byte[] { 0xFF, 0x24, 0x01 }));
            Assert.Equal(new byte[] { 0x02, 0x00, 0x5E, 0xAB }, DataTypeConversion.HexStringToByteArray("02 00 5e AB"));
            // The trailing 00 byte stays in the string as a NUL character.
            Assert.Equal("ETH-OLD\0", DataTypeConversion.ConvertHexToString("4554482D4F4C4400"));
            Assert.Equal("45 54 48 ", DataTypeConversion.ConvertStringToHex("ETH"));
            Assert.Equal("模块", DataTypeConversion.ConvertHexToString(DataTypeConversion.ConvertStringToHex("模块", Encoding.UTF8), Encoding.UTF8));
        }

        [Theory]
        [InlineData("198.51.100.10", "198.51.100.21", true)]
        [InlineData("198.51.100.10", "198.51.101.10", false)]
        [InlineData("198.51.100.10", "not an IP", false)]
        public void Judge2IpComparesTheFirstThreeOctets(string ip1, string ip2, bool same)
        {
            // Only the first three octets count, and text that is not an address gives false
            // instead of throwing.
            Assert.Equal(same, DataTypeConversion.judge2IP(ip1, ip2));
        }
    }
}
