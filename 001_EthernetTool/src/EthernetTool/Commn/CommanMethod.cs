/*
 * Shared application state and helpers. It holds the executable directory with a trailing
 * separator, three settable strings for device web and parameter locations and a device flag, a
 * hex-string check and converter, and fsToBin. fsToBin packs a device folder into one binary image
 * by running Python scripts through IronPython. It works in fixed places under the executable
 * directory: the temp folder and 123.bin are wiped on every call, and the result is judged by
 * whether 123.bin exists afterwards. Because of this, two packings must not run at the same time.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace EthernetTool.Commn
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommanMethod
    {
        /// <summary>
        /// 程序所在目录（带结尾分隔符）
        /// </summary>
        public static readonly string EXE_BASE_PATH = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        /// <summary>
        /// 设备网页文件地址
        /// </summary>
        public static string User_Web_Add = "";
        /// <summary>
        /// 设备参数文件地址
        /// </summary>
        public static string User_Para_Add = "";
        /// <summary>
        /// 设备唯一标识
        /// </summary>
        public static string Flag = "";

        /// <summary>
        /// 是否为16进制字符串
        /// </summary>
        public static bool IsHexadecimal(string str)
        {
            // The whole string must be hex digit pairs, so odd lengths, spaces and the empty
            // string all fail. "0a1B" passes, but "FF 01" fails even though HexStrTobyte would
            // accept it.
            return Regex.IsMatch(str, "^([0-9A-Fa-f]{2})+$");
        }

        /// <summary>
        /// 16进制字符串转字节数组
        /// </summary>
        public static byte[] HexStrTobyte(string hexString)
        {
            // Delegates to DataTypeConversion, which strips spaces and parses two characters per
            // byte.
            return DataTypeConversion.HexStringToByteArray(hexString);
        }

        /// <summary>
        /// 将文件夹打包为 EXE_BASE_PATH + "123.bin"（IronPython 运行 fs_gzip.py、mkromfs_web.py）
        /// type 1：user_web 文件夹，web_file 下的文件先 gzip 到 temp/web_file 再打包；
        /// type 2：user_para 文件夹，直接打包 para_file
        /// </summary>
        public static bool fsToBin(string folder, int type)
        {
            try
            {
                string temp = Path.Combine(EXE_BASE_PATH, "temp");
                string bin = EXE_BASE_PATH + "123.bin";
                // The temp folder and the old image are removed first, so no gzipped files or
                // image from an earlier run can be packed or mistaken for this run's output.
                if (Directory.Exists(temp))
                {
                    Directory.Delete(temp, true);
                }
                Directory.CreateDirectory(temp);
                if (File.Exists(bin))
                {
                    File.Delete(bin);
                }

                // The source path is built before the type is checked; any type other than 1
                // points at para_file but is then rejected, returning false after logging.
                string source = Path.Combine(folder, type == 1 ? "web_file" : "para_file");
                if ((type != 1 && type != 2) || !Directory.Exists(source))
                {
                    MainForm.serilogWrapper?.Error("fsToBin: no folder " + source + " (type " + type + ")", null);
                    return false;
                }

                ScriptEngine engine = Python.CreateEngine();
                // The Lib folder beside the executable is added to the search path so that imports
                // inside the scripts resolve there.
                engine.SetSearchPaths(new[] { EXE_BASE_PATH + "Lib" });
                // Each call runs the script file into a fresh scope, then calls the named function
                // with the two paths as strings.
                void Run(string script, string function, string from, string to)
                {
                    ScriptScope scope = engine.ExecuteFile(EXE_BASE_PATH + script);
                    engine.Operations.Invoke(scope.GetVariable<object>(function), from, to);
                }

                if (type == 1)
                {
                    string gzipped = Path.Combine(temp, "web_file");
                    // For type 1 the tree is first gzipped into temp/web_file, and that copy is
                    // what gets packed, so the files in web_file are left as they are.
                    Run("fs_gzip.py", "gzip_tree", source, gzipped);
                    source = gzipped;
                }
                Run("mkromfs_web.py", "pack", source, bin);
                // True only when the pack script has produced 123.bin; exceptions from either
                // script end in the catch below.
                return File.Exists(bin);
            }
            catch (Exception ex)
            {
                // Every exception, including those from the Python scripts, is logged and reported
                // as false.
                MainForm.serilogWrapper?.Error("fsToBin: " + ex.Message, ex);
                return false;
            }
        }
    }
}
