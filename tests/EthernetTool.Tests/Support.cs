using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EthernetTool.Tests
{
    /// <summary>
    /// Drives the program's forms in-process: private members, message pumping and the modal dialogs it opens.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Private and static members are found alike.
        /// </summary>
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Get<T>(object target, string name)
        {
            // A Type target reads a static field, and anything else reads an instance field. An
            // unknown name makes GetField return null, and the next call throws.
            var type = target as Type ?? target.GetType();
            return (T)type.GetField(name, All).GetValue(target is Type ? null : target);
        }

        public static object Call(object target, string name, params object[] args)
        {
            // The lookup is by name only, so an overloaded name throws AmbiguousMatchException.
            return target.GetType().GetMethod(name, All).Invoke(target, args);
        }

        /// <summary>Runs one of the form's event handlers in the window's own context, as under Application.Run: its awaits
        /// come back through the message loop to the window's thread (xunit's context would run them on its own threads).</summary>
        public static void Handle(Form form, string handler, object sender, EventArgs e)
        {
            // The context stays on this thread afterwards, so every later await in the tests also
            // resumes through the message loop.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Call(form, handler, sender, e);
        }

        /// <summary>The folder where run.sh's device stand-ins log (devN.log) and put what they received (devN/).</summary>
        public static readonly string Devices = Environment.GetEnvironmentVariable("ET_RUN");

        /// <summary>Pumps the message loop until the condition holds; false on timeout.</summary>
        public static bool Pump(Func<bool> until, int timeoutMs = 5000)
        {
            // The condition is checked before any pumping, so one that already holds returns true
            // at once.
            var watch = Stopwatch.StartNew();
            while (!until())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                // DoEvents runs the Dialogs timer and queued continuations on this thread. Without
                // it, modal dialogs would never be answered and awaits would never resume.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>Puts a fake xdg-open first on PATH; it appends its argument to the file whose path this returns.</summary>
        public static string FakeXdgOpen(string name)
        {
            var opened = Path.GetFullPath(name + ".txt");
            var bin = Directory.CreateDirectory(Path.GetFullPath(name + "-bin")).FullName;
            // echo ends the line with a newline, which is why the tests expect a trailing "\n".
            // The script appends, so every call adds one line.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            // Without the execute bit the script would not be found as a command.
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            // Prepended so it wins over the real xdg-open for this process and its children. It
            // stays on PATH for the rest of the run.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            return opened;
        }

        /// <summary>A shown main window, as Program.Main starts it.</summary>
        public static MainForm StartMainForm()
        {
            // the earlier tests' forms and images are finalized now, not while this window draws (libgdiplus is not thread-safe)
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var form = new MainForm();
            form.Show();
            // The condition never holds, so this just pumps for 300 ms and lets the window finish
            // showing.
            Pump(() => false, 300);
            return form;
        }
    }

    /// <summary>
    /// Answers every modal dialog that opens while it lives: records its text and hands the form to the answer.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks only while this thread pumps messages, either in Pump or in
        /// a modal loop.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// A dialog that is still visible at the next tick is not answered a second time.
        /// </summary>
        readonly HashSet<Form> handled = new HashSet<Form>();
        public readonly List<string> Texts = new List<string>();

        public Dialogs(Action<Form> answer = null)
        {
            // Setting DialogResult closes a modal form, so the default answer is OK.
            answer = answer ?? (f => f.DialogResult = DialogResult.OK);
            timer.Tick += (s, e) =>
            {
                // The list is copied first because answering closes forms and changes OpenForms.
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
                {
                    handled.Add(form);
                    Texts.Add(MessageText(form));
                    answer(form);
                }
            };
            timer.Start();
        }

        /// <summary>The message of a MessageBox (Mono's MessageBoxForm keeps it in a field), else the form's title.</summary>
        static string MessageText(Form form)
        {
            // Other forms have no such field, so their title is used instead.
            var field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field != null ? (string)field.GetValue(form) : form.Text;
        }

        public void Dispose()
        {
            // Stops answering. Dialogs that open later stay open.
            timer.Dispose();
        }
    }
}

namespace EthernetTool.Tests
{
    /// <summary>
    /// The program started as a user starts it (mono EthernetTool.exe) in a folder of its own, seen through xdotool.
    /// </summary>
    sealed class ProgramProcess : IDisposable
    {
        /// <summary>
        /// Unique per instance under the temp folder, so parallel or leftover runs never share
        /// files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "et-start-" + Guid.NewGuid().ToString("N"));
        Process process;

        public ProgramProcess()
        {
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                var name = Path.GetFileName(file);
                // Copies the program, its configs, managed libraries and native .so files. xunit
                // and the test assembly are left out.
                if ((name.EndsWith(".dll") || name.EndsWith(".so") || name.StartsWith("EthernetTool.exe")) && !name.StartsWith("xunit") && !name.StartsWith("EthernetTool.Tests"))
                {
                    File.Copy(file, Path.Combine(Folder, name));
                }
            }
        }

        public void Start()
        {
            // With the working directory set to the folder, the relative paths the program writes
            // end up inside it.
            process = Process.Start(new ProcessStartInfo("mono", "EthernetTool.exe") { WorkingDirectory = Folder, UseShellExecute = false });
        }

        /// <summary>The id of the window with this title, once it shows.</summary>
        public string WaitWindow(string title)
        {
            string id = "";
            // xdotool prints nothing until a window matches, for up to 60 s. The anchors keep
            // longer titles from matching.
            Assert.True(Ui.Pump(() => (id = Xdotool($"search --name \"^{title}$\"")) != "", 60000), "no window " + title);
            // When several windows match, the first id is taken.
            return id.Split('\n')[0];
        }

        public static string Xdotool(string args)
        {
            var run = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = run.StandardOutput.ReadToEnd().Trim();
            run.WaitForExit();
            return output;
        }

        public void Click(string window, int x, int y)
        {
            Xdotool($"mousemove --window {window} {x} {y} click 1");
            // Gives the program half a second to react before the next step.
            Thread.Sleep(500);
        }

        public bool WaitForExit(int timeoutMs)
        {
            return process.WaitForExit(timeoutMs);
        }

        public void Stop()
        {
            // Dispose calls this too, so a failing test does not leave the program running.
            if (!process.HasExited)
            {
                process.Kill();
                // Waits for the exit so the folder's files are released before the next Start.
                process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
