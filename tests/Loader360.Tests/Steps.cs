using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Assembly_CSharp;

namespace Loader360.Tests
{
    /// <summary>
    /// Steps of the program that several tests start from, done the way Program.Main and the windows
    /// do them.
    /// </summary>
    public static class Steps
    {
        /// <summary>
        /// The reference lists of Program.Main, then UpdateForm until it closes, answering its
        /// question (if any) with the button given.
        /// </summary>
        public static void Update(bool force = false, string answer = null)
        {
            typeof(Program).GetMethod("LoadReferences", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            bool fresh = !Directory.Exists(Config.GetLocalFolder(false));
            UpdateForm form = Ui.Show(() => new UpdateForm(force));
            if (answer != null || fresh)
                Answer(answer ?? "Yes");
            Stands.WaitFor(() => Ui.Run(() => form.IsDisposed || !form.Visible), 120);
        }

        /// <summary>
        /// Signs in through the sign-in window, as Program.Main does when no session is saved.
        /// </summary>
        public static LoginForm SignIn(string user, string password)
        {
            LoginForm form = Ui.Show(() => new LoginForm());
            Ui.Run(() =>
            {
                Ui.Field<TextBox>(form, "userBox").Text = user;
                Ui.Field<TextBox>(form, "passwordBox").Text = password;
                Ui.Field<Button>(form, "loginButton").PerformClick();
            });
            return form;
        }

        public static string LocalFile(string path) => Path.Combine(Config.GetLocalFolder(false), path);

        public static DeviceControl Row(DeviceListForm form, string serial)
        {
            DeviceControl row = null;
            Stands.WaitFor(() => (row = Ui.Run(() => Ui.Field<FlowLayoutPanel>(form, "devicesPanel").Controls.OfType<DeviceControl>().FirstOrDefault(c => c.m360Device.serial == serial))) != null);
            return row;
        }

        public static void WaitStatus(DeviceControl row, string status, int seconds = 120)
        {
            Stands.WaitFor(() => Ui.Text(row, "statusText") == status && !row.is_busy, seconds);
        }

        /// <summary>
        /// Clicks a button as a user does: the UI thread goes on with any dialog the click opens.
        /// </summary>
        public static void Click(Control owner, string button)
        {
            Ui.Run(() => { owner.BeginInvoke((MethodInvoker)(() => Ui.Field<Button>(owner, button).PerformClick())); });
        }

        /// <summary>
        /// Waits for an open window of the type and gives it.
        /// </summary>
        public static T Dialog<T>() where T : Form
        {
            T form = null;
            Stands.WaitFor(() => (form = Ui.Run(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible))) != null);
            return form;
        }

        /// <summary>
        /// Waits for a message box and answers it with the button of that text ("Yes", "OK").
        /// </summary>
        public static void Answer(string button)
        {
            Stands.WaitFor(() => Ui.Run(() => Application.OpenForms.Cast<Form>().Any(IsMessageBox)));
            foreach (Form box in Ui.Run(() => Application.OpenForms.Cast<Form>().Where(IsMessageBox).ToList()))
                box.Invoke((MethodInvoker)(() =>
                {
                    Button[] buttons = box.Controls.OfType<Button>().ToArray();
                    (buttons.FirstOrDefault(b => b.Text == button) ?? throw new InvalidOperationException(string.Join(",", buttons.Select(b => b.Text)))).PerformClick();
                }));
        }

        private static bool IsMessageBox(Form form) => form.GetType().Name.Contains("MessageBox") && form.Visible;

        public static string LoaderLog() => File.Exists(LocalFile("loader.log")) ? File.ReadAllText(LocalFile("loader.log")) : "";

        public static void Close(Form form) => Ui.Run(() => form.Close());
    }
}
