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
            stands.Settings("logistic");
            Directory.CreateDirectory(Jobs.LocalFile("videos/9"));
            foreach (string folder in new[] { "groups", "quizzes", "packages" })
                Directory.CreateDirectory(Jobs.LocalFile(folder));
            File.WriteAllText(Jobs.LocalFile("videos/9/old.mp4"), "old");
            // A legacy video.mp4 of the size of the "hd" format is renamed to hd.mp4.
            Directory.CreateDirectory(Jobs.LocalFile("videos/1"));
            File.WriteAllBytes(Jobs.LocalFile("videos/1/video.mp4"), new byte[300]);

            Jobs.Update();

            Assert.Equal(4, Directory.GetFiles(Jobs.LocalFile("packages"), "*.apk").Length);
            Assert.Equal("/packages/metiers360-pacific-kiosk-1.2.apk", Config.GetPackage("Pacific", true).Item1);
            Assert.Equal("1.0", Config.GetPackage("ADB", false).Item2);
            Assert.True(File.Exists(Jobs.LocalFile("groups/0/background.jpg.astc")));
            Assert.True(File.Exists(Jobs.LocalFile("quizzes/1/questionBackground_11_.jpg")));
            Assert.Equal(500, new FileInfo(Jobs.LocalFile("videos/1/uhd.mp4")).Length);
            Assert.Equal(300, new FileInfo(Jobs.LocalFile("videos/1/hd.mp4")).Length);
            Assert.False(File.Exists(Jobs.LocalFile("videos/1/video.mp4")));
            Assert.True(File.Exists(Jobs.LocalFile("videos/2/sub_fr.srt")));
            Assert.False(File.Exists(Jobs.LocalFile("videos/9/old.mp4")));
        }

        [Fact]
        public void Update_WithoutAdb_FetchesItThroughTheApi()
        {
            stands.Settings("client", "adb_path=", "skip_content_update=true", "skip_apk_update=true");
            Jobs.SignIn("client", "client360");

            Jobs.Update();

            Assert.Equal(Jobs.LocalFile("platform-tools/adb.exe"), Config.GetADBPath());
            Assert.True(new FileInfo(Config.GetADBPath()).Length > 1000);
        }

        [Fact]
        public void LoaderUpdate_Forced_UnpacksUpdateAndStartsTheUpdater()
        {
            stands.Settings("logistic");
            string updater = Path.Combine(Application.StartupPath, "update", "Updater360.exe");
            if (File.Exists(updater))
                File.Delete(updater);

            Jobs.Update(true);

            Assert.True(File.Exists(updater));
            Assert.False(File.Exists(Path.Combine(Application.StartupPath, "update.zip")));
            Assert.Contains("GET /files/update.zip", stands.ApiLog);
        }
    }
}
