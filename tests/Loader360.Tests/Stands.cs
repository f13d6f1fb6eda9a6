using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Assembly_CSharp;
using Xunit;

namespace Loader360.Tests
{
    /// <summary>
    /// Starts what the loader talks to, as stubs/start does: the API stand-in, Debian's adb server and
    /// two stand-in headsets (127.0.0.1:6001 a Pacific, 127.0.0.1:6002 a Pico_G2_4K on OS 3.9.1), and
    /// points the loader's settings at them.
    /// </summary>
    public sealed class Stands : IDisposable
    {
        public const string Pacific = "127.0.0.1:6001";
        public const string Pico = "127.0.0.1:6002";
        public const string Key = "logistic-key-360";
        private const int ApiPort = 8361;
        public static readonly string Root = FindRoot();
        public readonly string State = Path.Combine(Path.GetTempPath(), "loader360-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        private readonly List<Process> processes = new List<Process>();
        private readonly StringBuilder apiOutput = new StringBuilder();

        public Stands()
        {
            Directory.CreateDirectory(Path.Combine(State, "tools"));
            // The settings name adb.exe and astcenc.exe, so the host binaries are linked under
            // those names.
            Run("ln", "-s " + Which("adb") + " " + Path.Combine(State, "tools", "adb.exe"));
            Run("ln", "-s " + Which("astcenc") + " " + Path.Combine(State, "tools", "astcenc.exe"));
            Run("adb", "start-server");
            // This drops connections left from earlier runs, so "devices" lists only the two
            // below.
            Run("adb", "disconnect");
            Start(Stub("Api"), ApiPort.ToString(), apiOutput);
            Start(Stub("Headset"), "--port 6001 --storage " + Storage(Pacific) + " --model Pacific --name \"Casque 1\"", null);
            Start(Stub("Headset"), "--port 6002 --storage " + Storage(Pico) + " --model Pico_G2_4K --name \"Casque 2\" --os 3.9.1 --refuse-app-folder", null);
            // The API may not be listening yet. A WebException means try again.
            WaitFor(() =>
            {
                try { return new System.Net.WebClient().DownloadString("http://127.0.0.1:" + ApiPort + "/loader/logistic/0") != ""; }
                catch (System.Net.WebException) { return false; }
            });
            // The connects are retried in the loop until both serials show the state "device".
            WaitFor(() =>
            {
                Run("adb", "connect " + Pacific);
                Run("adb", "connect " + Pico);
                string devices = Run("adb", "devices");
                return devices.Contains(Pacific + "\tdevice") && devices.Contains(Pico + "\tdevice");
            });
            Settings("logistic");
        }

        /// <summary>
        /// Writes the loader's settings as stubs/start does, signed in with the logistic key or a
        /// client session, plus any extra "key=value" lines.
        /// </summary>
        public void Settings(string mode, params string[] extra)
        {
            // This must be set before Load, which reads this file.
            Config.settings_file = Path.Combine(State, "settings.ini");
            File.WriteAllLines(Config.settings_file, new[]
            {
                "mode=" + mode,
                "api_url=http://127.0.0.1:" + ApiPort + "/",
                "local_folder=" + Path.Combine(State, "data"),
                "adb_path=" + Path.Combine(State, "tools", "adb.exe"),
                "preload_device_types=Pacific,Pico_G2_4K",
                "skip_app_update=true",
            }.Concat(extra));
            Config.Load();
            // Only logistic mode gets the key. Client tests sign in for a session instead.
            if (mode == "logistic")
                Config.SetAPIKey(Key);
        }

        public string Storage(string serial) => Path.Combine(State, "headset" + serial.Last());

        public string ApiLog
        {
            get { lock (apiOutput) return apiOutput.ToString(); }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // This walks up until a folder holds stubs. TrimEnd makes GetDirectoryName drop the
            // last folder rather than just the slash.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private static string Stub(string name) => Path.Combine(Root, "stubs", name, "bin", "Debug", "net48", name + ".exe");

        private static string Which(string name) => Run("sh", "-c \"command -v " + name + "\"").Trim();

        public static string Run(string file, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private void Start(string exe, string arguments, StringBuilder output)
        {
            // The tools run under mono with their output redirected.
            Process process = new Process { StartInfo = new ProcessStartInfo("mono", exe + " " + arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
            // Handlers run on pool threads while ApiLog reads, hence the lock. e.Data is null once
            // the stream ends.
            process.OutputDataReceived += (s, e) => { if (output != null) lock (output) output.AppendLine(e.Data); };
            // stderr is read and dropped so its pipe never fills.
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            processes.Add(process);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 90)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            // The condition is checked before any wait. It is polled every 200 ms, then
            // TimeoutException after the given seconds.
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not met in " + seconds + " s");
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            Run("adb", "disconnect " + Pacific);
            Run("adb", "disconnect " + Pico);
            foreach (Process process in processes)
            {
                // Kill throws InvalidOperationException for a process that has already exited.
                try { process.Kill(); } catch (InvalidOperationException) { }
            }
            // A folder still in use does not fail teardown.
            try { Directory.Delete(State, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// One Stands is shared by every class in the "stands" collection, and xUnit runs those classes
    /// one after another.
    /// </summary>
    [CollectionDefinition("stands")]
    public class StandsCollection : ICollectionFixture<Stands> { }

    /// <summary>
    /// One UI thread for the whole run, with its message loop: windows are created and shown there,
    /// as Program.Main shows them.
    /// </summary>
    public static class Ui
    {
        private static readonly Control marshal;

        static Ui()
        {
            // Invoke needs a created handle, so the constructor waits until the control exists on
            // the UI thread.
            ManualResetEvent ready = new ManualResetEvent(false);
            Control control = null;
            Thread thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            // Windows Forms needs an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            marshal = control;
        }

        public static T Run<T>(Func<T> function) => (T)marshal.Invoke(function);

        public static void Run(Action action) => marshal.Invoke(action);

        public static T Show<T>(Func<T> create) where T : Form => Run(() => { T form = create(); form.Show(); return form; });

        /// <summary>
        /// A private field of one of the loader's windows or controls.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            // Base types are searched too, since GetField does not return private fields declared
            // on a base class.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// The Text is read on the UI thread.
        /// </summary>
        public static string Text(Control owner, string name) => Run(() => Field<Control>(owner, name).Text);
    }
}
