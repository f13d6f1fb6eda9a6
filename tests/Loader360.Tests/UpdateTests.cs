using System.IO;
using System.Linq;
using System.Windows.Forms;
using Assembly_CSharp;
using Xunit;

namespace Loader360.Tests
{
    [Collection("stands")]
    public class UpdateTests
    {
        private readonly Stands stands;

        public UpdateTests(Stands stands)
        {
            this.stands = stands;
        }

        [Fact]
        public void Update_DownloadsContent_RemovesUnusedFiles_CompilesPictures()
        {
            // A local folder with a space in its path, holding only some of its subfolders.
            stands.Settings("logistic", "local_folder=" + Path.Combine(stands.State, "local data"));
            // videos/9 gets no content from the update, so its file must be removed.
            Directory.CreateDirectory(Steps.LocalFile("videos/9"));
            File.WriteAllText(Steps.LocalFile("videos/9/old.mp4"), "old");
            // A legacy video.mp4 of the size of the "hd" format is renamed to hd.mp4.
            Directory.CreateDirectory(Steps.LocalFile("videos/1"));
            // 300 bytes is the size of the "hd" format.
            File.WriteAllBytes(Steps.LocalFile("videos/1/video.mp4"), new byte[300]);

            Steps.Update();

            // One APK is expected per package the API lists, four in all.
            Assert.Equal(4, Directory.GetFiles(Steps.LocalFile("packages"), "*.apk").Length);
            Assert.Equal("/packages/app-pacific-kiosk-1.2.apk", Config.GetPackage("Pacific", true).Item1);
            Assert.Equal("1.0", Config.GetPackage("ADB", false).Item2);
            Assert.True(File.Exists(Steps.LocalFile("groups/0/background.jpg.astc")));
            Assert.True(File.Exists(Steps.LocalFile("quizzes/1/questionBackground_11_.jpg")));
            Assert.Equal(500, new FileInfo(Steps.LocalFile("videos/1/uhd.mp4")).Length);
            Assert.Equal(300, new FileInfo(Steps.LocalFile("videos/1/hd.mp4")).Length);
            Assert.False(File.Exists(Steps.LocalFile("videos/1/video.mp4")));
            Assert.True(File.Exists(Steps.LocalFile("videos/2/sub_fr.srt")));
            Assert.False(File.Exists(Steps.LocalFile("videos/9/old.mp4")));
        }

        [Fact]
        public void Update_WithoutLocalFolderNorAdb_CreatesOneAndFetchesAdbThroughTheApi()
        {
            // With adb_path empty and a new local folder, skipping content and APKs leaves only
            // the adb step.
            stands.Settings("client", "adb_path=", "local_folder=" + Path.Combine(stands.State, "new"), "skip_content_update=true", "skip_apk_update=true");
            Steps.SignIn("client", "client360");

            // The prompt is answered Yes so the folder is created and adb is fetched.
            Steps.Update(answer: "Yes");

            // The path is built with a backslash even under mono.
            Assert.EndsWith("platform-tools\\adb.exe", Config.GetADBPath());
            Assert.True(new FileInfo(Steps.LocalFile("platform-tools/adb.exe")).Length > 1000);
        }

        [Fact]
        public void LoaderUpdate_ForcedOnTheCommandLine_UnpacksUpdateAndStartsTheUpdater()
        {
            stands.Settings("logistic");
            Steps.SignIn("logistique", "logistique360");
            string loader = Path.Combine(stands.State, "loader");
            Directory.CreateDirectory(Config.GetLocalFolder(false));
            Directory.CreateDirectory(Path.Combine(stands.State, "config", "Loader360"));
            // The loader runs as its own process and reads settings from XDG_CONFIG_HOME, set
            // below.
            File.Copy(Config.settings_file, Path.Combine(stands.State, "config", "Loader360", "settings.ini"), true);
            Stands.Run("cp", "-r " + Path.Combine(Stands.Root, "src", "bin", "Debug", "net48") + " " + loader);
            // An older, larger updater is replaced whole.
            Directory.CreateDirectory(Path.Combine(loader, "update"));
            // 1 MiB, larger than the new updater, so a partial overwrite would show in the size.
            File.WriteAllBytes(Path.Combine(loader, "update", "Updater360.exe"), new byte[1 << 20]);

            // -f forces the loader update. timeout stops a loader that hangs, and the output
            // becomes the failure message.
            string output = Stands.Run("sh", "-c \"cd " + loader + " && XDG_CONFIG_HOME=" + stands.State + "/config timeout 120 mono Loader360.exe -f\"");

            Assert.True(File.Exists(Path.Combine(loader, "update", "Updater360.exe")), output);
            // An equal size shows the file was replaced whole.
            Assert.Equal(new FileInfo(Path.Combine(Stands.Root, "stubs", "Updater360", "bin", "Debug", "net48", "Updater360.exe")).Length, new FileInfo(Path.Combine(loader, "update", "Updater360.exe")).Length);
            // The archive is removed once it is unpacked.
            Assert.False(File.Exists(Path.Combine(loader, "update.zip")));
            Assert.Contains("Updater360 stand-in ran", output);
        }

        [Fact]
        public void Download_ThatFails_KeepsTheFileInPlace()
        {
            stands.Settings("logistic");
            Directory.CreateDirectory(Config.GetLocalFolder(false));
            File.WriteAllText(Steps.LocalFile("kept.jpg"), "kept");
            // A window is open while the loader downloads: its error box shows there.
            AboutForm window = Ui.Show(() => new AboutForm());
            UpdateForm parent = Ui.Run(() => new UpdateForm());
            M360Download download = new M360Download(parent, "/kept.jpg", "http://127.0.0.1:8361/files/gone.jpg", "gone", 10);

            download.Start();
            // The error box is answered, or the download cannot finish.
            Steps.Answer("OK");

            Stands.WaitFor(() => !download.busy);
            // The failed download leaves the existing file untouched.
            Assert.Equal("kept", File.ReadAllText(Steps.LocalFile("kept.jpg")));
            Steps.Close(window);
            Ui.Run(() => parent.Dispose());
        }
    }
}
