using System;
using System.IO;
using System.Windows.Forms;
using Assembly_CSharp;
using Xunit;

namespace Loader360.Tests
{
    [Collection("stands")]
    public class LocalFilesTests
    {
        private readonly Stands stands;

        public LocalFilesTests(Stands stands)
        {
            this.stands = stands;
        }

        [Fact]
        public void MoveLocalFiles_MovesTheDataAndKeepsTheNewFolder()
        {
            // The local folder starts under the test state, so the move's source and target are
            // both known.
            stands.Settings("logistic", "local_folder=" + Path.Combine(stands.State, "old"));
            Directory.CreateDirectory(Steps.LocalFile("videos/1"));
            File.WriteAllText(Steps.LocalFile("videos/1/video.mp4"), "video");
            string target = Path.Combine(stands.State, "moved");
            MoveLocalFileForm form = Ui.Show(() => new MoveLocalFileForm());

            Ui.Run(() => Ui.Field<TextBox>(form, "pathBox").Text = target);
            Steps.Click(form, "okButton");

            // The form counts as done once it is either disposed or hidden.
            Stands.WaitFor(() => Ui.Run(() => form.IsDisposed || !form.Visible));
            Assert.False(form.cancel);
            Assert.Equal("video", File.ReadAllText(Path.Combine(target, "videos", "1", "video.mp4")));
            Assert.False(File.Exists(Path.Combine(stands.State, "old", "videos", "1", "video.mp4")));
            // Reloading reads the saved settings, so the check covers the persisted folder and not
            // just the in-memory value.
            Config.Load();
            Assert.Equal(target, Config.GetLocalFolder(false));
        }

        [Fact]
        public void BrowseLocalFiles_OpensTheLocalFolderInTheFileBrowser()
        {
            stands.Settings("logistic");
            string bin = Path.Combine(stands.State, "bin");
            Directory.CreateDirectory(bin);
            // A script named explorer.exe, put first on PATH, records the folder it is asked to
            // open.
            File.WriteAllText(Path.Combine(bin, "explorer.exe"), "#!/bin/sh\necho \"$1\" > " + Path.Combine(bin, "opened") + "\n");
            Stands.Run("chmod", "+x " + Path.Combine(bin, "explorer.exe"));
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            OrderListForm form = Ui.Show(() => new OrderListForm());

            Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "parcourirLesFichiersLocauxToolStripMenuItem").PerformClick());

            Stands.WaitFor(() => File.Exists(Path.Combine(bin, "opened")) && File.ReadAllText(Path.Combine(bin, "opened")) != "");
            Assert.Equal(Config.GetLocalFolder(true), File.ReadAllText(Path.Combine(bin, "opened")).Trim());
            Steps.Close(form);
        }

        [Fact]
        public void About_ShowsTheLoaderVersion()
        {
            AboutForm form = Ui.Show(() => new AboutForm());
            Assert.Equal("Version 100.0", Ui.Text(form, "versionLabel"));
            Steps.Close(form);
        }
    }
}
