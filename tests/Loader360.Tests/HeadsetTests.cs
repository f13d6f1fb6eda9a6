using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Assembly_CSharp;
using Xunit;

namespace Loader360.Tests
{
    /// <summary>
    /// Classes in the "stands" collection share the Stands fixture, and xunit never runs them in
    /// parallel, so the emulated headsets and settings are not raced.
    /// </summary>
    [Collection("stands")]
    public class HeadsetTests
    {
        private const string App = Config.package_name;
        private readonly Stands stands;

        public HeadsetTests(Stands stands)
        {
            this.stands = stands;
        }

        /// <summary>
        /// Trimmed so that a command with no output compares equal to "", as the package checks
        /// expect.
        /// </summary>
        private static string Shell(string serial, string command) => Stands.Run("adb", "-s " + serial + " shell " + command).Trim();

        /// <summary>
        /// Path.Combine drops the storage root when the second part is rooted, hence the TrimStart
        /// on the app folder.
        /// </summary>
        private string AppFile(string serial, string path) => Path.Combine(stands.Storage(serial), Config.remote_folder.TrimStart('/') + path);

        /// <summary>
        /// The logistic headsets window ("Casques") after an update of the local data, with the app
        /// installed on the headset or not.
        /// </summary>
        private DeviceListForm Headsets(bool installed, params string[] settings)
        {
            stands.Settings("logistic", settings);
            Steps.Update();
            // Uninstalling first means every test starts without the app, whatever an earlier test
            // left on the Pacific.
            Shell(Stands.Pacific, "pm uninstall " + App);
            if (installed)
                Stands.Run("adb", "-s " + Stands.Pacific + " install -r " + Steps.LocalFile("packages/app-pacific-1.2.apk"));
            return Ui.Show(() => new DeviceListForm());
        }

        [Fact]
        public void Client_SeesItsHeadsets_RefusesAnUnknownOne_AndDropsItWhenUnplugged()
        {
            stands.Settings("client");
            Steps.SignIn("client", "client360");
            DeviceListForm form = Ui.Show(() => new DeviceListForm());

            DeviceControl pico = Steps.Row(form, Stands.Pico);
            // The Pico is not one of the client's headsets, so its row shows this error and a
            // message box that must be answered.
            Stands.WaitFor(() => Ui.Text(pico, "statusText") == "Erreur : casque inconnu");
            Steps.Answer("OK");
            DeviceControl pacific = Steps.Row(form, Stands.Pacific);
            Stands.WaitFor(() => Ui.Text(pacific, "nameBox") == "Casque 1" && !pacific.is_busy);
            Assert.Equal("Oculus Go", Ui.Text(pacific, "modelBox"));
            Assert.Equal("Pico G2 4K", Ui.Text(pico, "modelBox"));
            Assert.NotEqual("Erreur : casque inconnu", Ui.Text(pacific, "statusText"));
            Assert.Equal(87, Ui.Run(() => Ui.Field<ProgressBar>(pacific, "batteryBar").Value));

            Stands.Run("adb", "disconnect " + Stands.Pico);
            // Unplugging removes the row from the window, which leaves it without a parent.
            Stands.WaitFor(() => Ui.Run(() => pico.Parent == null));
            Stands.WaitFor(() => Stands.Run("adb", "connect " + Stands.Pico).Contains("connected"));
            pico = Steps.Row(form, Stands.Pico);
            Stands.WaitFor(() => Ui.Text(pico, "statusText") == "Erreur : casque inconnu");
            Steps.Answer("OK");
            Steps.Close(form);

            // A closed window follows the headsets no more.
            Stands.Run("adb", "disconnect " + Stands.Pico);
            Stands.WaitFor(() => Stands.Run("adb", "connect " + Stands.Pico).Contains("connected"));
            // Gives a closed window time to react to the reconnect, so a window still following
            // the headsets would have logged the error checked next.
            System.Threading.Thread.Sleep(2000);
            Assert.DoesNotContain("Handle unavailable", Steps.LoaderLog());
        }

        [Fact]
        public void Install_LoadsAppAndContent_ThenUpdateBringsItUpToDate()
        {
            // A group absent from the local data, which the install must remove (checked after the
            // load).
            Directory.CreateDirectory(AppFile(Stands.Pacific, "groups/7"));
            File.WriteAllText(AppFile(Stands.Pacific, "groups/7/data.dat"), "stale");
            DeviceListForm form = Headsets(false);
            DeviceControl row = Steps.Row(form, Stands.Pacific);
            Steps.WaitStatus(row, "Application non installée");

            Steps.Click(row, "loadButton");
            Steps.WaitStatus(row, "Mise à jour nécessaire");

            Assert.Contains("versionName=1.2", Shell(Stands.Pacific, "dumpsys package " + App));
            Assert.Equal("1.2", Ui.Text(row, "versionBox"));
            foreach (string file in new[] { "device.dat", "time.dat", "content.dat", "background.jpg", "groups/0/data.dat", "groups/0/background.jpg", "groups/1/thumb.jpg.astc", "quizzes/1/data.dat", "quizzes/1/questionBackground_11_.jpg", "videos/2/sub_fr.srt" })
                Assert.True(File.Exists(AppFile(Stands.Pacific, file)), file);
            // The Pacific takes the "hd" format (300 bytes), the only one it plays.
            Assert.Equal(300, new FileInfo(AppFile(Stands.Pacific, "videos/1/video.mp4")).Length);
            Assert.False(Directory.Exists(AppFile(Stands.Pacific, "groups/7")));
            Assert.Contains("ping/device", stands.ApiLog);

            Steps.Click(row, "updateButton");
            Steps.WaitStatus(row, "A jour");

            // Content that no longer matches the headset's hash needs an update again.
            using (FileStream stream = File.Create(AppFile(Stands.Pacific, Config.device_content_hash_file)))
                new BinaryFormatter().Serialize(stream, new MTContentHash("other"));
            Ui.Run(() => row.Init());
            Steps.WaitStatus(row, "Mise à jour nécessaire");

            // A local file gone from under the update ends it with an error, and the row is free.
            string gone = Steps.LocalFile("groups/0/gone.jpg");
            // A dangling symlink shows up in the local folder but cannot be read, which makes the
            // update fail partway.
            Stands.Run("ln", "-s " + Steps.LocalFile("missing.jpg") + " " + gone);
            Steps.Click(row, "updateButton");
            Steps.Answer("OK");
            WaitReady(row);
            // Removes only the link, so later tests see the local data as Update left it.
            File.Delete(gone);
            Steps.Close(form);
        }

        [Fact]
        public void PicoOnAnOldOs_AsksFirst_ThenCopiesToThePublicFolder_AndJoinsTheWifi()
        {
            stands.Settings("logistic", "wifi_ssid=Atelier", "wifi_wpa=secret");
            Steps.Update();
            Shell(Stands.Pico, "pm uninstall " + App);
            DeviceListForm form = Ui.Show(() => new DeviceListForm());
            DeviceControl row = Steps.Row(form, Stands.Pico);
            Steps.WaitStatus(row, "Application non installée");

            Steps.Click(row, "loadButton");
            picoVersionBox box = Steps.Dialog<picoVersionBox>();
            // Cancelling the version question must leave the app uninstalled, as the two checks
            // after it confirm.
            box.Invoke((MethodInvoker)(() => Ui.Field<Button>(box, "cancelButton").PerformClick()));
            Steps.WaitStatus(row, "Application non installée");
            Assert.Equal("", Shell(Stands.Pico, "pm list packages " + App));

            Steps.Click(row, "loadButton");
            box = Steps.Dialog<picoVersionBox>();
            box.Invoke((MethodInvoker)(() => Ui.Field<Button>(box, "okButton").PerformClick()));
            // This load copies to the public folder, so it gets a longer wait than the default.
            Steps.WaitStatus(row, "Mise à jour nécessaire", 180);

            string documents = Path.Combine(stands.Storage(Stands.Pico), "sdcard", "Documents");
            Assert.True(File.Exists(Path.Combine(documents, "storage.db")));
            Assert.True(Directory.GetFiles(documents, "*.dat").Count(f => Path.GetFileName(f).Length == 44) > 10);
            // On this Pico the content goes to Documents, not to the app folder.
            Assert.False(File.Exists(AppFile(Stands.Pico, "groups/0/data.dat")));
            Assert.Contains("Atelier", Shell(Stands.Pico, "dumpsys wifi"));
            // The wifi helper package must not be left on the headset after joining.
            Assert.Equal("", Shell(Stands.Pico, "pm list packages com.steinwurf.adbjoinwifi"));
            Steps.Close(form);
        }

        [Fact]
        public void UsageEvents_ArePostedToTheApi_ThenTheFileIsRemoved()
        {
            MTEvent e = new MTEvent();
            e.AddEntry("videoId", "2");
            e.AddEntry("duration", "42");
            Directory.CreateDirectory(AppFile(Stands.Pacific, ""));
            using (FileStream stream = File.Create(AppFile(Stands.Pacific, Config.events_videos_file)))
                new BinaryFormatter().Serialize(stream, new List<MTEvent> { e });

            DeviceListForm form = Headsets(false);
            DeviceControl row = Steps.Row(form, Stands.Pacific);
            Steps.WaitStatus(row, "Application non installée");

            Assert.Contains("\"duration\":\"42\"", stands.ApiLog);
            Assert.False(File.Exists(AppFile(Stands.Pacific, Config.events_videos_file)));
            Steps.Close(form);
        }

        private static void WaitReady(DeviceControl row)
        {
            // Either status counts as ready, as long as the row has finished its work.
            Stands.WaitFor(() => Ui.Text(row, "statusText") is string status && (status == "A jour" || status == "Mise à jour nécessaire") && !row.is_busy, 120);
        }

        [Fact]
        public void Uninstall_RemovesTheApp_AndResetInstallsItAgain()
        {
            DeviceListForm form = Headsets(true);
            DeviceControl row = Steps.Row(form, Stands.Pacific);
            WaitReady(row);

            Steps.Click(row, "uninstallButton");
            Steps.Answer("Yes");
            Steps.WaitStatus(row, "Application non installée");
            Assert.Equal("", Shell(Stands.Pacific, "pm list packages " + App));

            Stands.Run("adb", "-s " + Stands.Pacific + " install -r " + Steps.LocalFile("packages/app-pacific-1.2.apk"));
            Ui.Run(() => row.Init());
            WaitReady(row);
            // Counted before the reset so that the wait below sees a new install, not one logged
            // earlier.
            int installs = Installs();
            Steps.Click(row, "resetButton");
            Steps.Answer("Yes");
            Stands.WaitFor(() => Installs() > installs);
            WaitReady(row);
            Assert.Contains("versionName=1.2", Shell(Stands.Pacific, "dumpsys package " + App));
            Steps.Close(form);
        }

        private int Installs() => stands.ApiLog.Split('\n').Count(line => line.Contains("install_app"));

        [Fact]
        public void Kiosk_TurnsOnWithTheKioskApp_ThenOff()
        {
            DeviceListForm form = Headsets(true);
            DeviceControl row = Steps.Row(form, Stands.Pacific);
            WaitReady(row);

            Steps.Click(row, "kioskButton");
            Stands.WaitFor(() => Ui.Run(() => Ui.Field<Button>(row, "unKioskButton").Enabled) && !row.is_busy);
            Assert.Equal("1", Shell(Stands.Pacific, "settings get global kiosk_mode"));
            Assert.Contains("app-pacific-kiosk-1.2.apk", Steps.LoaderLog());

            Steps.Click(row, "unKioskButton");
            Stands.WaitFor(() => Ui.Run(() => Ui.Field<Button>(row, "kioskButton").Enabled) && !row.is_busy);
            Assert.Equal("0", Shell(Stands.Pacific, "settings get global kiosk_mode"));
            Steps.Close(form);
        }

        [Fact]
        public void AnotherApk_PickedFromTheModelBox_IsInstalled()
        {
            string apk = Path.Combine(stands.State, "other.apk");
            // An apk is a zip; this one holds only a text manifest naming the package and its
            // version.
            using (ZipArchive zip = ZipFile.Open(apk, ZipArchiveMode.Create))
            using (StreamWriter manifest = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open()))
                manifest.Write("<manifest package=\"com.example.other\" android:versionName=\"3.1\"/>");
            DeviceListForm form = Headsets(true);
            DeviceControl row = Steps.Row(form, Stands.Pacific);
            WaitReady(row);

            // OnClick is protected, so it is called through reflection. BeginInvoke is used
            // because the click opens a modal file dialog, which would block a synchronous call.
            Ui.Run(() => row.BeginInvoke((MethodInvoker)(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ui.Field<TextBox>(row, "modelBox"), new object[] { System.EventArgs.Empty }))));
            Form dialog = null;
            Stands.WaitFor(() => (dialog = Ui.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Open"))) != null);
            Ui.Run(() =>
            {
                // The file name box is the plain ComboBox that is still empty; the other combo
                // boxes in the dialog are skipped.
                dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = apk;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            });

            Stands.WaitFor(() => Shell(Stands.Pacific, "pm list packages com.example.other") == "package:com.example.other");
            WaitReady(row);
            Steps.Close(form);
        }

        [Fact]
        public void Return_DeclaresTheHeadsetReturnedWithItsReason()
        {
            stands.Settings("logistic");
            DeviceListForm form = Ui.Show(() => new DeviceListForm(true));
            DeviceControl row = Steps.Row(form, Stands.Pacific);
            Stands.WaitFor(() => Ui.Run(() => Ui.Field<Button>(row, "returnButton").Enabled));

            Steps.Click(row, "returnButton");
            ReturnDeviceForm dialog = Steps.Dialog<ReturnDeviceForm>();
            Assert.Equal(Stands.Pacific, Ui.Text(dialog, "serialBox"));
            dialog.Invoke((MethodInvoker)(() =>
            {
                Ui.Field<TextBox>(dialog, "reasonBox").Text = "Écran cassé";
                Ui.Field<Button>(dialog, "okButton").PerformClick();
            }));

            // Once the return is declared, the button stays disabled.
            Stands.WaitFor(() => !Ui.Run(() => Ui.Field<Button>(row, "returnButton").Enabled));
            Assert.Contains("Écran cassé", stands.ApiLog);
            Steps.Close(form);
        }
    }
}
