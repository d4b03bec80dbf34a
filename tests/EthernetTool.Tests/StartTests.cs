/*
 * Runs the program as its own process to test the first start, a customised second start, and exit
 * from the menu. The first start must create the config, language and script files in the program
 * folder, and the second start reads the edited config and an icon file from that folder. Window
 * icons are compared through xprop's output for the window id.
 */
using System.Drawing;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EthernetTool.Tests
{
    /// <summary>Jobs 1 and 18: the program's own start and exit.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartCreatesItsFilesAndTheNextStartReadsThem()
        {
            using (var program = new ProgramProcess())
            {
                program.Start();
                // The title carries the default name and version, and the icon output is kept to
                // compare against the second start.
                var defaultIcon = Xprop(program.WaitWindow("EthernetTool V1.3.4"));
                foreach (var file in new[] { "config/config.json", "config/broadcast.json", "language/lang.txt", "Lib/os.py", "mkromfs_web.py", "fs_gzip.py" })
                {
                    Assert.True(Ui.Pump(() => File.Exists(Path.Combine(program.Folder, file))), file);
                }
                program.Stop();

                var configFile = Path.Combine(program.Folder, "config", "config.json");
                var config = JObject.Parse(File.ReadAllText(configFile));
                // Changing CustomTitle in the saved config and adding logo.ico must change both
                // the title and the window icon at the next start.
                config["CustomTitle"] = "ModuleTool";
                File.WriteAllText(configFile, config.ToString());
                using (var stream = File.Create(Path.Combine(program.Folder, "logo.ico")))
                {
                    SystemIcons.Warning.Save(stream);
                }
                program.Start();
                var window = program.WaitWindow("ModuleTool V1.3.4");
                Assert.NotEqual(defaultIcon, Xprop(window));
            }
        }

        [Fact]
        public void ExitFromTheDeviceMenuDeletesTheTempFolderAndEnds()
        {
            using (var program = new ProgramProcess())
            {
                program.Start();
                var window = program.WaitWindow("EthernetTool V1.3.4");
                var temp = Directory.CreateDirectory(Path.Combine(program.Folder, "temp")).FullName;
                // Clicking begins only once fs_gzip.py exists, or after 30 seconds at most.
                Ui.Pump(() => File.Exists(Path.Combine(program.Folder, "fs_gzip.py")), 30000);
                // The two clicks at fixed window positions open the device menu and choose its
                // exit item. They are repeated up to three times while the process has not ended.
                for (int i = 0; i < 3 && !program.WaitForExit(3000); i++)
                {
                    program.Click(window, 30, 14);
                    program.Click(window, 64, 117);
                }
                Assert.True(program.WaitForExit(10000));
                // The temp folder created after start must be gone once the program has ended.
                Assert.False(Directory.Exists(temp));
            }
        }

        static string Xprop(string window)
        {
            // xprop prints the window's _NET_WM_ICON property, and only the equality of that
            // output is compared.
            var run = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("xprop", $"-id {window} _NET_WM_ICON") { UseShellExecute = false, RedirectStandardOutput = true });
            var output = run.StandardOutput.ReadToEnd();
            run.WaitForExit();
            return output;
        }
    }
}
