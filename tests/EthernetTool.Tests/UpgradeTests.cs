/*
 * Runs the firmware, web and parameter upgrade forms in-process. Each form test opens the main
 * window, sets the static fields that the grid's context menu would fill, presses the form's
 * buttons, and pumps messages until the upgrade button is enabled again. Results are read from the
 * status label and progress bar, from the modal messages caught by Dialogs, and from what the
 * device processes wrote under Ui.Devices. The remaining tests call CommanMethod.fsToBin and the
 * header, CRC and Encrypt helpers directly. The tests share static CommanMethod state and files in
 * the working directory, so they depend on the assembly's disabled test parallelization.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EthernetTool.Commn;
using EthernetTool.Language;
using EthernetTool.Models;
using Newtonsoft.Json;
using Xunit;

namespace EthernetTool.Tests
{
    /// <summary>Jobs 13, 14 and 15: the upgrade forms as the grid's context menu opens them, against the device stand-ins.</summary>
    public class UpgradeTests
    {
        // run.sh names the stand-ins' folder: devN/firmware.bin, devN/web, devN/para
        static readonly Random Random = new Random();

        /// <summary>
        /// Returns random bytes with the ASCII head written over the start. For example, Bytes(8,
        /// "ETHA") gives four fixed bytes followed by four random ones. A head longer than count
        /// makes CopyTo throw.
        /// </summary>
        static byte[] Bytes(int count, string head = "")
        {
            var bytes = new byte[count];
            Random.NextBytes(bytes);
            Encoding.ASCII.GetBytes(head).CopyTo(bytes, 0);
            return bytes;
        }

        static string Text(string key)
        {
            // Asks LanguageManager for the localized text of the key.
            var text = new LanguageManager().AllLangFun(key);
            // An empty lookup falls back to the key itself, so a literal message passed as the key
            // still compares equal when it has no translation.
            return text == "" ? key : text;
        }

        /// <summary>A new folder name/sub holding the files; the path of name.</summary>
        static string Folder(string name, string sub, params (string Name, byte[] Data)[] files)
        {
            // Each call sits under a fresh GUID folder relative to the working directory, so
            // repeated names such as user_web never collide. The returned path ends in name, not
            // in sub. With no files, nothing is created.
            var folder = Path.GetFullPath(Path.Combine(Guid.NewGuid().ToString("N"), name));
            foreach (var (file, data) in files)
            {
                // This also creates intermediate folders named in the file, such as img/, inside
                // sub.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, sub, file)));
                File.WriteAllBytes(Path.Combine(folder, sub, file), data);
            }
            return folder;
        }

        /// <summary>The form for device 198.51.100.{device}, with what the menu handler sets from the grid row of the JSON search.</summary>
        static Form Open(string name, int device)
        {
            // The main window must exist before an upgrade form opens. StartMainForm also forces
            // finalization of earlier tests' forms first.
            Ui.StartMainForm();
            // The type is looked up by name in the program's assembly, so one helper serves
            // FwUpForm, WebUpForm and ParamUpForm. Each must have public static FwIP, FwMac and
            // Submask fields, or SetValue fails on null.
            var type = typeof(MainForm).Assembly.GetType("EthernetTool." + name);
            type.GetField("FwIP").SetValue(null, "198.51.100." + device);
            type.GetField("FwMac").SetValue(null, "02 00 5E 10 00 " + device);
            type.GetField("Submask").SetValue(null, "255.255.255.0");
            // These are process-wide statics. Because Open resets them on every call, a test that
            // changes Flag must do so after Open.
            CommanMethod.Flag = "ETHA1";
            CommanMethod.User_Web_Add = "0x08040000";
            CommanMethod.User_Para_Add = "0x080F0000";
            // The form is created only after the statics are set, matching the order the menu
            // handler uses.
            return (Form)Activator.CreateInstance(type);
        }

        /// <summary>Shows the form, presses its upgrade button with the path and waits for the end; the text and progress it ends with.</summary>
        static (string, int) Upgrade(Form form, string path, int timeoutMs = 10000)
        {
            form.Show();
            // Typing into the box directly skips the file or folder chooser.
            Ui.Get<TextBox>(form, "txtFw").Text = path;
            var button = Ui.Get<Button>(form, "btnFwUp");
            button.PerformClick();
            // The Pump result is ignored. If the button never re-enables, the label and progress
            // are read anyway, and the mismatch shows up in the returned tuple.
            Ui.Pump(() => button.Enabled, timeoutMs);
            // Both values are captured before Close disposes the controls.
            var end = (Ui.Get<Label>(form, "lblFwDescript").Text, Ui.Get<ProgressBar>(form, "progressFwUp").Value);
            form.Close();
            // the receive thread ends with the form
            var thread = Ui.Get<Thread>(form, "udpFwReciveThread");
            // A null thread is accepted, because no receive thread was created in that case.
            Assert.True(thread == null || Ui.Pump(() => !thread.IsAlive));
            return end;
        }

        static bool Same(string expected, string actual)
        {
            // Lists every file below a folder, relative to it and sorted. A missing folder yields
            // an empty list, so two missing folders compare equal. The relative names keep their
            // leading separator, so expected + f rebuilds the full path.
            Func<string, string[]> files = d => Directory.Exists(d)
                ? Directory.GetFiles(d, "*", SearchOption.AllDirectories).Select(f => f.Substring(d.Length)).OrderBy(f => f).ToArray() : new string[0];
            // The two folders match only if they have the same relative names and identical bytes
            // for each file.
            return files(expected).SequenceEqual(files(actual)) && files(expected).All(f => File.ReadAllBytes(expected + f).SequenceEqual(File.ReadAllBytes(actual + f)));
        }

        [Fact]
        public void FirmwareBeginningWithTheDeviceMarkArrivesWhole()
        {
            // 4 + 512 * 5 + 1 = 2565 bytes: the four-byte mark plus data whose length is not a
            // multiple of 512.
            var firmware = Bytes(4 + 512 * 5 + 1, "ETHA");
            File.WriteAllBytes("fw.bin", firmware);
            // This form is opened for device 20, but its data is expected under dev1 in
            // Ui.Devices.
            var form = Open("FwUpForm", 20);
            // a first press before a local address is chosen fails; the next one, with it, still upgrades
            form.Show();
            var local = Ui.Get<ComboBox>(form, "cmbLocalIPAddr");
            // Index -1 clears the local address, so the first press has no address to send from.
            local.SelectedIndex = -1;
            Ui.Get<Button>(form, "btnFwUp").PerformClick();
            // The failure text is read right after the click, with no pumping, so the refusal must
            // be set synchronously.
            Assert.Equal(Text("lang_msg_UpFail"), Ui.Get<Label>(form, "lblFwDescript").Text);
            // Restoring index 0 before Upgrade shows that the failed press did not block the next
            // one.
            local.SelectedIndex = 0;
            var end = Upgrade(form, Path.GetFullPath("fw.bin"));
            Assert.Equal((Text("lang_msg_UpSuccess"), 100), end);
            var received = Path.Combine(Ui.Devices, "dev1", "firmware.bin");
            // The file may still be written after the form reports success, so the check pumps
            // until the bytes match.
            Assert.True(Ui.Pump(() => File.Exists(received) && File.ReadAllBytes(received).SequenceEqual(firmware)));
        }

        [Fact]
        public void FirmwareWithAnotherMarkIsNotTakenAndTimesOut()
        {
            // 1000 bytes whose first four bytes differ from the mark the device accepts.
            File.WriteAllBytes("other.bin", Bytes(1000, "XXXX"));
            // The timeout is raised to 15000 ms so the form can run out its own wait and re-enable
            // the button.
            var end = Upgrade(Open("FwUpForm", 20), Path.GetFullPath("other.bin"), 15000);
            // A refused image leaves progress at 0 and the label at the timeout message.
            Assert.Equal((Text("lang_msg_UpTimeout"), 0), end);
        }

        [Theory]
        [InlineData("WebUpForm", "user_web", "web_file", "web")]
        [InlineData("ParamUpForm", "user_para", "para_file", "para")]
        public void FolderArrivesAndUnpacksToTheSameFiles(string form, string name, string sub, string target)
        {
            // One of the two files is nested, so unpacking on the device must recreate
            // sub-folders.
            var folder = Folder(name, sub, ("index.htm", Bytes(1500)), ("img/logo.png", Bytes(700)));
            var end = Upgrade(Open(form, 21), folder);
            Assert.Equal((Text("lang_msg_UpSuccess"), 100), end);
            // Compares the local sub-folder with devN/web or devN/para, pumping until the device
            // has finished unpacking.
            Assert.True(Ui.Pump(() => Same(Path.Combine(folder, sub), Path.Combine(Ui.Devices, "dev2", target))));
        }

        [Theory]
        [InlineData("FwUpForm", "", "", 0, "ETHA1", "lang_msg_selectBin")]
        [InlineData("FwUpForm", "none.bin", "", 0, "ETHA1", "lang_msg_UpFileNotExist")]
        [InlineData("WebUpForm", "user_web", "web_file", 400000, "ETHA1", "lang_msg_WEB_SIZE_LIMIT")]
        [InlineData("ParamUpForm", "user_para", "para_file", 60000, "ETHA1", "lang_msg_PARAM_SIZE_LIMIT")]
        [InlineData("WebUpForm", "user_web", "web_file", 100, "", "Search for a device returns User_Web_Add or flag is empty! ")]
        public void UpgradeIsRefusedWithItsMessage(string form, string path, string sub, int size, string flag, string message)
        {
            var upgrade = Open(form, 21);
            // Applied after Open, because Open sets Flag to ETHA1. The empty flag case expects the
            // literal English message.
            CommanMethod.Flag = flag;
            using (var dialogs = new Dialogs())
            {
                // Firmware cases pass an empty or missing path. Folder cases hold one file: 400000
                // bytes for web and 60000 for parameters are expected over the limits, while 100
                // bytes is within them but meets the empty flag.
                Upgrade(upgrade, sub == "" ? path : Folder(path, sub, ("f.bin", Bytes(size))));
                // Exactly one dialog must appear, carrying the expected message.
                Assert.Equal(new[] { Text(message) }, dialogs.Texts);
            }
        }

        [Theory]
        [InlineData("webs", "web_file", "lang_msg_selectUserFile", "user_web")]
        [InlineData("user_web", "pages", "lang_msg_NotContainsUserFile", "web_file")]
        [InlineData("user_web", "web_file,extra", "lang_msg_DeleteOtherFile", "web_file")]
        [InlineData("user_web", "web_file", null, null)]
        public void WebFolderChoiceTakesOnlyUserWebWithWebFileAlone(string name, string subs, string message, string part)
        {
            // Only the folder name and its sub-folders vary between cases; no files are written.
            var folder = Path.GetFullPath(Path.Combine(Guid.NewGuid().ToString("N"), name));
            foreach (var sub in subs.Split(','))
            {
                Directory.CreateDirectory(Path.Combine(folder, sub));
            }
            var form = Open("WebUpForm", 21);
            form.Show();
            var path = Ui.Get<TextBox>(form, "txtFw");
            // The box is cleared so that a refused choice shows up as an empty path.
            path.Text = "";
            using (var dialogs = new Dialogs(f =>
            {
                // The folder browser appears as a form named DialogForm whose owner field holds
                // the FolderBrowserDialog. Setting SelectedPath before OK is what makes the
                // choice.
                if (f.GetType().Name == "DialogForm")
                {
                    Ui.Get<FolderBrowserDialog>(f, "owner").SelectedPath = folder;
                }
                // Every dialog, including the later message box, is answered with OK.
                f.DialogResult = DialogResult.OK;
            }))
            {
                Ui.Get<Button>(form, "btnFwFileSelect").PerformClick();
                // Skip(1) drops the browser dialog's own entry. Whatever follows is the refusal,
                // formatted with the part that was missing or expected.
                Assert.Equal(message == null ? new string[0] : new[] { string.Format(Text(message), part) }, dialogs.Texts.Skip(1));
            }
            // An accepted folder is written to the box, and a refused one leaves it empty.
            Assert.Equal(message == null ? folder : "", path.Text);
            form.Close();
        }

        [Theory]
        [InlineData(1, "user_web", "web_file", ".gz")]
        [InlineData(2, "user_para", "para_file", "")]
        public void FsToBinPacksEveryFileSortedByPath(int type, string name, string sub, string suffix)
        {
            // The main window is started first, as in the form tests.
            Ui.StartMainForm();
            // The names are chosen so ordinal order puts css/a.css ahead of z.txt, the reverse of
            // the order they were given in.
            var files = new[] { ("z.txt", Bytes(700)), ("css/a.css", Bytes(9)) };
            var folder = Folder(name, sub, files);
            // Type 1 packs the web_file folder and type 2 packs the para_file folder.
            Assert.True(CommanMethod.fsToBin(folder, type));
            // fsToBin writes its result to 123.bin under EXE_BASE_PATH.
            using (var reader = new BinaryReader(File.OpenRead(CommanMethod.EXE_BASE_PATH + "123.bin")))
            {
                // The layout is a uint32 file count, then for each file a uint16 name length, the
                // UTF-8 name, an int32 data length and the data.
                Assert.Equal(2u, reader.ReadUInt32());
                foreach (var (file, data) in files.OrderBy(f => f.Item1, StringComparer.Ordinal))
                {
                    // Web names gain ".gz" and their data is gzip-compressed. Parameter entries
                    // are stored as they are.
                    Assert.Equal(file + suffix, Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16())));
                    Stream packed = new MemoryStream(reader.ReadBytes(reader.ReadInt32()));
                    var plain = new MemoryStream();
                    (suffix == "" ? packed : new GZipStream(packed, CompressionMode.Decompress)).CopyTo(plain);
                    Assert.Equal(data, plain.ToArray());
                }
                // The file must end exactly after the last entry, with no trailing bytes.
                Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);
            }
            // the other kind's sub-folder is not there
            Assert.False(CommanMethod.fsToBin(folder, 3 - type));
        }

        [Fact]
        public void HeaderFieldsSumAndEncryptionAreWhatTheDeviceReads()
        {
            // Fixes the JSON property names, their order, and the zero defaults of spareoffset and
            // backup.
            Assert.Equal("{\"len\":3,\"crc\":511,\"offset\":4096,\"flag\":\"ETHA1\",\"spareoffset\":0,\"backup\":0,\"image_Addr\":\"0x080F0000\",\"firmware_type\":2}",
                JsonConvert.SerializeObject(new BinJson { Len = 3, Crc = 511, Offset = 4096, Flag = "ETHA1", Image_Addr = "0x080F0000", Firmware_Type = 2 }));
            // 511 is 255 + 255 + 1, the sum of the bytes.
            Assert.Equal(511, DataTypeConversion.CRCCheckBin(new byte[] { 0xFF, 0xFF, 1 }));
            // Pins Encrypt's output for fourteen zero bytes; the result has the input's length.
            Assert.Equal(Encoding.ASCII.GetBytes("FENRINIX1566FE"), DataTypeConversion.Encrypt(new byte[14]));
            var data = Bytes(100);
            // Applying Encrypt twice gives back the original data.
            Assert.Equal(data, DataTypeConversion.Encrypt(DataTypeConversion.Encrypt(data)));
        }
    }
}
