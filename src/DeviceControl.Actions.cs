/*
 * Runs the per-headset actions behind one device control. Button handlers start worker threads
 * that uninstall, reset, update, link, unlink or toggle kiosk mode; most of these set is_busy,
 * disable the action buttons and show a status, then hand off to LoadDevice or UpdateDevice.
 * Content and account data are fetched as JSON from URLs chosen by mode: "order" builds the URL
 * from the order's subscription key, "admin" and "client" from the device serial, and "client"
 * passes an empty API key. Descriptor and event files are pulled from the headset through the
 * local ADB server into memory and read back with BinaryFormatter and MyBinder. The three list
 * loaders act as caches and fetch only while their loaded_* field is null.
 */
using SharpAdbClient.Exceptions;
using SharpAdbClient;

namespace Assembly_CSharp
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Threading;
    using System.Windows.Forms;
    using SharpAdbClient.DeviceCommands;

    public partial class DeviceControl : UserControl
    {
        /// <summary>
        /// Pulls the file at filepath from the device and deserializes it as an MTDownloadableItem.
        /// Any exception, whether from the pull, the formatter or the cast, is logged and gives
        /// null, so callers must treat null as "no usable descriptor". The sync service talks to
        /// the ADB server on loopback at AdbClient.AdbServerPort.
        /// </summary>
        private MTDownloadableItem ReadExistingDescriptor(string filepath)
        {
            using var syncService = new SyncService(new AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice);
            {
                try
                {
                    var memStream = new MemoryStream();
                    syncService.Pull(filepath, memStream);
                    // Writing the pulled bytes leaves the stream position at the end, so it must
                    // be rewound or the formatter would start reading at the end of the data.
                    memStream.Seek(0, SeekOrigin.Begin);

                    // Type resolution during deserialization goes through MyBinder rather than the
                    // formatter's default lookup.
                    var formatter = new BinaryFormatter
                    {
                        Binder = new MyBinder()
                    };

#pragma warning disable SYSLIB0011
                    return (MTDownloadableItem)formatter.UnsafeDeserialize(memStream, null);
#pragma warning restore SYSLIB0011
                }
                catch (Exception e)
                {
                    Log(e.Message);
                    return null;
                }
            }
        }


        /// <summary>
        /// Disables all eight action buttons before removing Config.package_name. A
        /// PackageInstallationException is ignored without a log line, while other AdbExceptions
        /// are logged. In every case installed_app_version is cleared and the device is reloaded.
        /// </summary>
        public void UninstallDevice()
        {
            is_busy = true;
            Log("Uninstalling...");
            SetProgress(-1);
            SetStatus("Désinstallation...");
            SetButton("link", false);
            SetButton("unlink", false);
            SetButton("install", false);
            SetButton("uninstall", false);
            SetButton("update", false);
            SetButton("reset", false);
            SetButton("kiosk", false);
            SetButton("unkiosk", false);

            try
            {
                m360Device.adbManager.UninstallPackage(Config.package_name);
            }
            catch (PackageInstallationException)
            {
            }
            catch (AdbException e)
            {
                Log("Something went wrong!");
                Log(e.Message);
            }
            m360Device.installed_app_version = null;
            // is_busy is cleared before the reload thread starts, not after it ends.
            is_busy = false;
            loadThread = new Thread(LoadDevice);
            loadThread.Start();
            SetProgress(0);
            // Blocks until LoadDevice finishes, so "Uninstall done." is logged only after the
            // reload, and ResetDevice's following UpdateDevice starts only once the device state
            // has been refreshed.
            while (loadThread.IsAlive)
            {
                Thread.Sleep(50);
            }
            Log("Uninstall done.");
        }

        /// <summary>
        /// Both steps run one after the other on the calling thread, which is installThread when
        /// started from ResetButton_Click.
        /// </summary>
        public void ResetDevice()
        {
            UninstallDevice();
            UpdateDevice();
        }

        private void UpdateButton_Click(object sender, EventArgs e)
        {
            // installThread keeps a reference to the most recently started install thread.
            installThread = new Thread(UpdateDevice);
            installThread.Start();
        }

        /// <summary>
        /// Fetches groups, quizzes and videos in parallel and polls every 100 ms until all three
        /// threads end. If cancellationTokenSource exists and has been cancelled, the three threads
        /// are aborted and the loop exits early. Any loaded_* field that had not been assigned yet
        /// then stays null.
        /// </summary>
        private void LoadContents()
        {
            Thread groupsThread = new Thread(LoadGroups);
            Thread quizzesThread = new Thread(LoadQuizzes);
            Thread videosThread = new Thread(LoadVideos);
            groupsThread.Start();
            quizzesThread.Start();
            videosThread.Start();
            while (groupsThread.IsAlive || quizzesThread.IsAlive || videosThread.IsAlive)
            {
                if (this.cancellationTokenSource != null && this.cancellationTokenSource.IsCancellationRequested)
                {
                    groupsThread.Abort();
                    quizzesThread.Abort();
                    videosThread.Abort();
                    break;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Fetches only while loaded_videos is null, so later calls do nothing until the field is
        /// reset. An unrecognized mode leaves it null. For example, in "admin" mode the device
        /// serial fills api_device_videos and the API key is sent; "client" mode uses the same URL
        /// with an empty key.
        /// </summary>
        public void LoadVideos()
        {
            if (loaded_videos == null)
            {
                if (mode == "order")
                {
                    loaded_videos = Program.LoadJSON(string.Format(Config.api_subscription_videos, order.subscription_key), Config.GetAPIKey());
                }
                else if (mode == "admin")
                {
                    loaded_videos = Program.LoadJSON(string.Format(Config.api_device_videos, m360Device.serial), Config.GetAPIKey());
                }
                else if (mode == "client")
                {
                    loaded_videos = Program.LoadJSON(string.Format(Config.api_device_videos, m360Device.serial), "");
                }
            }
        }

        /// <summary>
        /// Same caching and mode rules as LoadVideos, filling loaded_quizzes from the quiz
        /// endpoints.
        /// </summary>
        public void LoadQuizzes()
        {
            if (loaded_quizzes == null)
            {
                if (mode == "order")
                {
                    loaded_quizzes = Program.LoadJSON(string.Format(Config.api_subscription_quizzes, order.subscription_key), Config.GetAPIKey());
                }
                else if (mode == "admin")
                {
                    loaded_quizzes = Program.LoadJSON(string.Format(Config.api_device_quizzes, m360Device.serial), Config.GetAPIKey());
                }
                else if (mode == "client")
                {
                    loaded_quizzes = Program.LoadJSON(string.Format(Config.api_device_quizzes, m360Device.serial), "");
                }
            }
        }

        /// <summary>
        /// Not cached, so every call makes a request. Unlike the list loaders, "order" mode here
        /// builds the URL from the device serial and quiz_id, so "order" and "admin" send the same
        /// request. Any other mode returns null.
        /// </summary>
        public dynamic LoadQuiz(int quiz_id)
        {
            if (mode == "order")
            {
                return Program.LoadJSON(string.Format(Config.api_device_quiz, m360Device.serial, quiz_id), Config.GetAPIKey());
            }
            else if (mode == "admin")
            {
                return Program.LoadJSON(string.Format(Config.api_device_quiz, m360Device.serial, quiz_id), Config.GetAPIKey());
            }
            else if (mode == "client")
            {
                return Program.LoadJSON(string.Format(Config.api_device_quiz, m360Device.serial, quiz_id), "");
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same caching and mode rules as LoadVideos. It also logs the current mode before checking
        /// it.
        /// </summary>
        public void LoadGroups()
        {
            if (loaded_groups == null)
            {
                Log("Loading groups (" + mode + ")");
                if (mode == "order")
                {
                    loaded_groups = Program.LoadJSON(string.Format(Config.api_subscription_groups, order.subscription_key), Config.GetAPIKey());
                }
                else if (mode == "admin")
                {
                    loaded_groups = Program.LoadJSON(string.Format(Config.api_device_groups, m360Device.serial), Config.GetAPIKey());
                }
                else if (mode == "client")
                {
                    loaded_groups = Program.LoadJSON(string.Format(Config.api_device_groups, m360Device.serial), "");
                }
            }
        }

        /// <summary>
        /// Not cached; the parsed result is returned directly, or null for an unrecognized mode.
        /// </summary>
        public dynamic LoadAccount()
        {
            if (mode == "order")
            {
                return Program.LoadJSON(string.Format(Config.api_subscription_account, order.subscription_key), Config.GetAPIKey());
            }
            else if (mode == "admin")
            {
                return Program.LoadJSON(string.Format(Config.api_device_account, m360Device.serial), Config.GetAPIKey());
            }
            else if (mode == "client")
            {
                return Program.LoadJSON(string.Format(Config.api_device_account, m360Device.serial), "");
            }
            else
            {
                return null;
            }
        }

        public dynamic LoadJSON(string url)
        {
            // WebRequest.Create defaults to GET. A non-success status makes GetResponse throw a
            // WebException, which is not caught here.
            var webrequest = WebRequest.Create(url);
            string jsonstring;
            using (var webresponse = (HttpWebResponse)webrequest.GetResponse())
            using (var sm = webresponse.GetResponseStream())
            using (var sr = new StreamReader(sm))
            {
                jsonstring = sr.ReadToEnd();
            }
            // Without a target type, Json.NET returns a JToken (for example a JObject or JArray),
            // which callers read through dynamic.
            return Newtonsoft.Json.JsonConvert.DeserializeObject(jsonstring);
        }

        /// <summary>
        /// When the order requires a client number, a ClientNumber dialog runs first, and
        /// cancelling it returns before any state changes. After that, the device is added to
        /// order.devices and the parent is refreshed through Invoke, because this method runs on a
        /// worker thread.
        /// </summary>
        private void LinkDevice()
        {
            if (this.order.client_number)
            {
                var clientNumber = new ClientNumber(this.m360Device);
                clientNumber.ShowDialog();
                if (clientNumber.cancel)
                {
                    return;
                }
            }
            is_busy = true;
            this.order.devices.Add(this.m360Device);
            this.parent.Invoke(new MethodInvoker(delegate { parent.RefreshOrder(); }));
            SetProgress(-1);
            SetButton("link", false);
            SetButton("unlink", false);
            SetButton("install", false);
            SetButton("uninstall", false);
            SetButton("update", false);
            SetButton("reset", false);
            SetStatus("Rattachement...");
            // The device is marked linked locally once this call returns. The loader ping is sent
            // only after the reload.
            Program.LinkDeviceAsync(Config.GetAPIKey(), this.m360Device, this.order);
            this.m360Device.is_linked = true;
            is_busy = false;
            LoadDevice();
            Program.PingLoaderAsync("link_device");
        }

        /// <summary>
        /// Works like LinkDevice without the client-number dialog. The device is removed from
        /// order.devices only if present, the parent is refreshed on the UI thread, and the unlink
        /// is requested with the API key.
        /// </summary>
        private void UnLinkDevice()
        {
            is_busy = true;
            if (this.order.devices.Contains(this.m360Device))
            {
                Log("unlinking.");
                this.order.devices.Remove(this.m360Device);
            }
            this.parent.Invoke(new MethodInvoker(delegate { parent.RefreshOrder(); }));
            SetProgress(-1);
            SetButton("link", false);
            SetButton("unlink", false);
            SetButton("install", false);
            SetButton("uninstall", false);
            SetButton("update", false);
            SetButton("reset", false);
            SetStatus("Détachement...");
            Program.UnLinkDeviceAsync(Config.GetAPIKey(), this.m360Device, this.order);
            this.m360Device.is_linked = false;
            // With adbDevice null, the parent removes this control once the device is unlinked;
            // LoadDevice still runs afterwards.
            if (this.m360Device.adbDevice == null)
            {
                this.parent.Invoke(new MethodInvoker(delegate { parent.RemoveControl(this); }));
            }
            is_busy = false;
            LoadDevice();
            Program.PingLoaderAsync("unlink_device");
        }

        /// <summary>
        /// Sets isKioskMode before calling activateKiosk, then runs UpdateDevice with an empty path
        /// and false on installThread. is_busy is set but not cleared in this method.
        /// </summary>
        private void KioskDevice()
        {
            is_busy = true;
            SetProgress(-1);
            SetButton("link", false);
            SetButton("unlink", false);
            SetButton("install", false);
            SetButton("uninstall", false);
            SetButton("update", false);
            SetButton("reset", false);
            SetButton("kiosk", false);
            SetButton("unkiosk", false);
            SetStatus("Activation du mode kiosque...");
            m360Device.isKioskMode = true;
            m360Device.activateKiosk();
            installThread = new Thread(() =>
            {
                UpdateDevice("", false);
            });
            installThread.Start();
        }

        /// <summary>
        /// Same sequence as KioskDevice, but it clears isKioskMode and calls deactivateKiosk.
        /// </summary>
        private void UnkioskDevice()
        {
            is_busy = true;
            SetProgress(-1);
            SetButton("link", false);
            SetButton("unlink", false);
            SetButton("install", false);
            SetButton("uninstall", false);
            SetButton("update", false);
            SetButton("reset", false);
            SetButton("kiosk", false);
            SetButton("unkiosk", false);
            SetStatus("Désactivation du mode kiosque...");
            m360Device.isKioskMode = false;
            m360Device.deactivateKiosk();
            installThread = new Thread(() =>
            {
                UpdateDevice("", false);
            });
            installThread.Start();
        }


        /// <summary>
        /// Pulls event_filename from Config.remote_folder on the given device, deserializes a
        /// List&lt;MTEvent&gt; and forwards each event to event_url. Events are posted for
        /// m360Device, not the device parameter. The result is true only if every EventAsync call
        /// succeeds. For example, with three events where the second fails, it returns false, but
        /// the third is still sent because the loop does not stop. Both ADB errors and
        /// ArgumentOutOfRangeException return false.
        /// </summary>
        private bool LoadEvents(M360Device device, string event_filename, string event_url)
        {
            try
            {
                using var syncService = new SyncService(new AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), device.adbDevice);
                try
                {
                    var memStream = new MemoryStream();
                    syncService.Pull(Config.remote_folder + "/" + event_filename, memStream);
                    memStream.Seek(0, SeekOrigin.Begin);
                    var formatter = new BinaryFormatter
                    {
                        Binder = new MyBinder()
                    };

                    List<MTEvent> events;

                    try
                    {
#pragma warning disable SYSLIB0011
                        events = (List<MTEvent>)formatter.UnsafeDeserialize(memStream, null);
#pragma warning restore SYSLIB0011
                    }
                    catch (SerializationException)
                    {
                        // A file the formatter rejects with SerializationException counts as
                        // success, like an empty event list.
                        return true;
                    }

                    var success = true;
                    foreach (var e in events)
                    {
                        foreach (var key in e.entries.Keys)
                        {
                            // Logs every key/value pair of each event before sending it.
                            Log("Got Event Key : " + key + " = " + e.entries[key]);
                        }
                        if (!Program.EventAsync(m360Device, e, event_url))
                        {
                            success = false;
                        }
                    }
                    return success;
                }
                catch (ArgumentOutOfRangeException e)
                {
                    Log("something went wrong.");
                    Log(e.Message);
                    return false;
                }
            }
            catch (AdbException)
            {
                return false;
            }
        }

        /// <summary>
        /// id indexes tableLayoutPanel1.ColumnStyles; a width of 0 hides the column and 100 shows
        /// it.
        /// </summary>
        private void SetColumn(int id, bool visible)
        {
            if (visible)
            {
                tableLayoutPanel1.ColumnStyles[id].Width = 100;
            }
            else
            {
                tableLayoutPanel1.ColumnStyles[id].Width = 0;
            }
        }

        /// <summary>
        /// Only a Yes answer starts the uninstall. Its thread is kept in a local variable, not in
        /// installThread.
        /// </summary>
        private void UninstallButton_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Cela supprimera l'application du casque et toutes les données.\nSouhaitez-vous continuer ?", "Désinstallation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                Thread thread = new Thread(UninstallDevice);
                thread.Start();
            }
        }

        /// <summary>
        /// Same behavior as UpdateButton_Click.
        /// </summary>
        private void LoadButton_Click(object sender, EventArgs e)
        {
            installThread = new Thread(UpdateDevice);
            installThread.Start();
        }

        /// <summary>
        /// Uses the same confirmation as uninstall, then runs the whole uninstall-then-update
        /// sequence on installThread.
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show("Cela supprimera l'application du casque et toutes les données.\nSouhaitez-vous continuer ?", "Réinitialisation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dialogResult == DialogResult.Yes)
            {
                installThread = new Thread(ResetDevice);
                installThread.Start();
            }
        }

        /// <summary>
        /// Linking runs off the UI thread because it may open a modal dialog and makes server
        /// calls; it reaches the UI through Invoke and the Set helpers.
        /// </summary>
        private void LinkButton_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(LinkDevice);
            thread.Start();
        }


        private void UnlinkButton_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(UnLinkDevice);
            thread.Start();
        }

        private void KioskButton_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(KioskDevice);
            thread.Start();
        }

        private void UnKioskButton_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(UnkioskDevice);
            thread.Start();
        }

        /// <summary>
        /// Lets the user pick a local APK and pass it to UpdateDevice with false. This only works
        /// when no action is running and the device is attached and online.
        /// </summary>
        private void modelBox_Click(object sender, EventArgs e)
        {
            if (!is_busy && m360Device.adbDevice != null && m360Device.adbDevice.State == DeviceState.Online)
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "APK|*.apk";
                    openFileDialog.FilterIndex = 2;
                    openFileDialog.RestoreDirectory = true;

                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        installThread = new Thread(() => { UpdateDevice(openFileDialog.FileName, false); });
                        installThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Only acts in "admin_return" mode. After ReturnDeviceForm closes with OK, the return
        /// button is disabled so it can't be clicked again from this control.
        /// </summary>
        private void returnButton_Click(object sender, EventArgs e)
        {
            if (this.mode == "admin_return")
            {
                using (ReturnDeviceForm returnDevice = new ReturnDeviceForm(this.m360Device))
                {
                    if (returnDevice.ShowDialog() == DialogResult.OK)
                    {
                        this.SetButton("return", false);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only when disposing managed resources;
            // UserControl then handles the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
