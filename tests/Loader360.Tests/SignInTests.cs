using System.Windows.Forms;
using Assembly_CSharp;
using Xunit;

namespace Loader360.Tests
{
    [Collection("stands")]
    public class SignInTests
    {
        private readonly Stands stands;

        public SignInTests(Stands stands)
        {
            this.stands = stands;
        }

        [Fact]
        public void SignIn_RefusesAWrongPassword_ThenSavesTheSession()
        {
            stands.Settings("client");

            LoginForm form = Steps.SignIn("client", "wrong");
            Assert.Equal("Identifiants incorrects.", Ui.Text(form, "errorLabel"));
            // A refused sign-in stores no session cookie.
            Assert.Equal("", Config.GetAuthCookie());

            Ui.Run(() =>
            {
                Ui.Field<TextBox>(form, "passwordBox").Text = "client360";
                Ui.Field<Button>(form, "loginButton").PerformClick();
            });
            Assert.Equal(DialogResult.OK, Ui.Run(() => form.DialogResult));
            Assert.NotEqual("", Config.GetAuthCookie());
            // A client session uses the cookie and leaves the API key empty.
            Assert.Equal("", Config.GetAPIKey());
            // Reloading from the file shows the user was written to settings, not only held in
            // memory.
            Config.Load();
            Assert.Equal("client", Config.GetAuthUser());
        }

        [Fact]
        public void SignOut_ClearsTheSession_AndAsksForARestart()
        {
            stands.Settings("client");
            Steps.SignIn("client", "client360");
            DeviceListForm form = Ui.Show(() => new DeviceListForm());
            DeviceControl pico = Steps.Row(form, Stands.Pico);
            Stands.WaitFor(() => Ui.Text(pico, "statusText") == "Erreur : casque inconnu");
            // The unknown-headset error opens a box, which is answered before signing out.
            Steps.Answer("OK");

            Ui.Run(() => Ui.Field<ToolStripMenuItem>(form, "seDéconnecterToolStripMenuItem").PerformClick());

            Assert.True(Config.restart);
            Assert.Equal("", Config.GetAuthCookie());
            Stands.WaitFor(() => Ui.Run(() => form.IsDisposed));
            // restart is static, so it is reset here to keep it out of later tests in the
            // collection.
            Config.restart = false;
        }
    }
}
