/*
 * Stateless conversions used around device data. It covers bytes to and from spaced hex text, text
 * to and from hex through an encoding, byte slicing, IPv4 subnet comparisons, picking a temporary
 * host address beside a device, a one-byte sum checksum, a repeating-key XOR, and reading and
 * unzipping embedded resources. The hex pair round-trips: ByteToHexStr writes "FF 24 01 " with a
 * trailing space, and HexStringToByteArray removes spaces before parsing, so that output can be
 * fed straight back in.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

namespace EthernetTool.Commn
{
    /// <summary>
    /// 数据类型转换
    /// </summary>
    public static class DataTypeConversion
    {
        /// <summary>
        /// 加密密钥
        /// </summary>
        private static readonly byte[] EncryptKey = Encoding.ASCII.GetBytes("FENRINIX1566");
        /// <summary>
        /// A single shared generator, so calls in quick succession draw from one sequence instead
        /// of new instances seeded from the same clock tick.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// 字节数组转16进制字符串，如 "FF 24 01 "
        /// </summary>
        public static string ByteToHexStr(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            // Null or empty input gives an empty string; X2 pads to two uppercase digits, so 10
            // becomes "0A ".
            if (bytes != null)
            {
                foreach (byte b in bytes)
                {
                    builder.Append(b.ToString("X2")).Append(' ');
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// 16进制字符串转字节数组（可带空格）
        /// </summary>
        public static byte[] HexStringToByteArray(string hex)
        {
            // Only spaces are removed; an odd digit count drops the last character ("ABC" gives
            // one byte 0xAB), and any non-hex character makes Convert.ToByte throw a
            // FormatException.
            hex = hex.Replace(" ", "");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// 16进制字符串转文本
        /// </summary>
        public static string ConvertHexToString(string hex, Encoding encoding = null)
        {
            // With no encoding given, Encoding.Default is used, which depends on the runtime: the
            // ANSI code page on .NET Framework, UTF-8 on .NET Core.
            return (encoding ?? Encoding.Default).GetString(HexStringToByteArray(hex));
        }

        /// <summary>
        /// 文本转16进制字符串
        /// </summary>
        public static string ConvertStringToHex(string text, Encoding encoding = null)
        {
            return ByteToHexStr((encoding ?? Encoding.Default).GetBytes(text));
        }

        /// <summary>
        /// 截取字节数组
        /// </summary>
        public static byte[] subBytes(byte[] bytes, int start, int length)
        {
            byte[] result = new byte[length];
            // Array.Copy throws when start plus length runs past the end of the source.
            Array.Copy(bytes, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// 两个IP是否同一网段（/24）
        /// </summary>
        public static bool judge2IP(string ip1, string ip2)
        {
            IPAddress address1, address2;
            // Text that does not parse as an IP address gives false instead of an exception.
            if (!IPAddress.TryParse(ip1, out address1) || !IPAddress.TryParse(ip2, out address2))
            {
                return false;
            }
            return address1.GetAddressBytes().Take(3).SequenceEqual(address2.GetAddressBytes().Take(3));
        }

        /// <summary>
        /// 按各自子网掩码判断两个IP是否同一网段
        /// </summary>
        public static bool judgeNetSegment(string ip1, string mask1, string ip2, string mask2)
        {
            byte[] net1 = IPAddress.Parse(ip1).GetAddressBytes();
            byte[] subnet1 = IPAddress.Parse(mask1).GetAddressBytes();
            byte[] net2 = IPAddress.Parse(ip2).GetAddressBytes();
            byte[] subnet2 = IPAddress.Parse(mask2).GetAddressBytes();
            for (int i = 0; i < 4; i++)
            {
                if ((net1[i] & subnet1[i]) != (net2[i] & subnet2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 在设备所在/24网段中分配一个临时IP，无可用时返回""
        /// </summary>
        public static string TemporaryIP(string deviceIp)
        {
            IPAddress address;
            // Unparsable or non-IPv4 input gives an empty string.
            if (!IPAddress.TryParse(deviceIp, out address) || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            {
                return "";
            }
            byte[] bytes = address.GetAddressBytes();
            int host;
            do
            {
                host = random.Next(2, 254);
            }
            while (host == bytes[3]);
            return string.Format("{0}.{1}.{2}.{3}", bytes[0], bytes[1], bytes[2], host);
        }

        /// <summary>
        /// 4字节转IP字符串，msbFirst为true时字节按倒序存放
        /// </summary>
        public static string byteArryToIP(byte[] bytes, bool msbFirst)
        {
            var octets = msbFirst ? bytes.Take(4).Reverse() : bytes.Take(4);
            return string.Join(".", octets.Select(b => b.ToString()));
        }

        /// <summary>
        /// LRC校验：使全部字节之和为0的字节
        /// </summary>
        public static byte LRC(byte[] bytes)
        {
            // The sum is negated and cast to a byte, keeping the low eight bits: {1, 2, 3} sums to
            // 6 and gives 0xFA, and 6 + 0xFA = 0x100, whose low byte is 0.
            return (byte)(-CRCCheckBin(bytes));
        }

        /// <summary>
        /// 和校验
        /// </summary>
        public static int CRCCheckBin(byte[] bytes)
        {
            // A plain int sum of unsigned bytes; about 8.4 million bytes of 0xFF would be needed
            // to overflow it.
            int sum = 0;
            foreach (byte b in bytes)
            {
                sum += b;
            }
            return sum;
        }

        /// <summary>
        /// 加密（对称，加解密相同）
        /// </summary>
        public static byte[] Encrypt(byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Each byte is XORed with the key byte at i modulo the key length, so the key
                // repeats along the data and applying the method twice returns the input.
                result[i] = (byte)(data[i] ^ EncryptKey[i % EncryptKey.Length]);
            }
            return result;
        }

        /// <summary>
        /// 读取嵌入资源
        /// </summary>
        public static Stream LoadResource(string name)
        {
            // Resource names get the "EthernetTool." prefix, with folders joined by dots; an
            // unknown name gives null, not an exception.
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("EthernetTool." + name);
        }

        /// <summary>
        /// 解压zip流到目录
        /// </summary>
        public static void DeCompressionFile(Stream stream, string path, string subPath)
        {
            string dir = Path.Combine(path, subPath);
            // The archive is opened without leaveOpen, so disposing it also closes the caller's
            // stream.
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(dir, entry.FullName);
                    // Entries whose name ends in "/" are folders and only create a directory.
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    // The parent folder is created for each file, and File.Create overwrites any
                    // existing file at the target.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream source = entry.Open())
                    using (FileStream file = File.Create(target))
                    {
                        source.CopyTo(file);
                    }
                }
            }
        }
    }
}
