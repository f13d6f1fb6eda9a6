using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Loader360;
using Newtonsoft.Json;
using SharpAdbClient;

namespace Assembly_CSharp
{
    public static class Program
    {
        private static readonly object logLock = new object();
        /// <summary>
        /// One client serves every call; auth goes on each request message rather than on the
        /// client, so calls with different keys or sessions can share it.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();
        /// <summary>
        /// Every read and write below locks on this list itself.
        /// </summary>
        private static readonly List<DeviceData> devices = new List<DeviceData>();

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Config.Load();
            // "-f" forces the update only on the first pass; it is cleared after the update dialog
            // so a restart does not force it again.
            bool force_update = args.Contains("-f");
            do
            {
                // Cleared at the top of each pass; the loop repeats only if something sets it
                // again before Application.Run returns.
                Config.restart = false;
                if (Config.GetAuthCookie() == "")
                {
                    using (LoginForm login = new LoginForm())
                    {
                        // Closing the sign-in without OK quits the application.
                        if (login.ShowDialog() != DialogResult.OK)
                            return;
                    }
                }
                // A session the API refuses is dropped and the sign-in asked again.
                if (!LoadReferences())
                {
                    Config.SetAuthCookie(null);
                    Config.restart = true;
                    continue;
                }
                using (UpdateForm update = new UpdateForm(force_update))
                {
                    update.ShowDialog();
                    // Cancelling the update quits without opening a main window.
                    if (update.cancel)
                        return;
                }
                force_update = false;
                // "logistic" opens the order list; any other mode opens the device list.
                Application.Run(Config.global_mode == "logistic" ? (Form)new OrderListForm() : new DeviceListForm());
            } while (Config.restart);
        }

        /// <summary>
        /// All three lists are fetched before any is cleared, so a failed fetch returns false and
        /// leaves the previous lists in place.
        /// </summary>
        private static bool LoadReferences()
        {
            dynamic formats = LoadJSON(Config.api_video_formats, Config.GetAPIKey());
            dynamic types = LoadJSON(Config.api_device_types, Config.GetAPIKey());
            dynamic services = LoadJSON(Config.api_delivery_services, Config.GetAPIKey());
            if (formats == null || types == null || services == null)
                return false;
            Config.VideoFormats.Clear();
            foreach (dynamic data in formats)
            {
                VideoFormat format = new VideoFormat(data);
                // Keyed by priority: two formats with the same priority keep only the later one.
                Config.VideoFormats[format.Priority] = format;
            }
            Config.allowed_devices.Clear();
            foreach (dynamic type in types)
                Config.allowed_devices[(string)type.code] = (string)type.name;
            Config.delivery_services.Clear();
            foreach (dynamic service in services)
                Config.delivery_services[(string)service.uniqueId] = (string)service.name;
            return true;
        }

        public static void Log(string message, string source = "", M360Device device = null)
        {
            // Shape: "timestamp [source] serial message"; the serial appears only when a device is
            // given.
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + source + "]" + (device != null ? " " + device.serial : "") + " " + message;
            // One lock covers both writes, so lines from several threads never interleave on the
            // console or in the file.
            lock (logLock)
            {
                Console.WriteLine(line);
                try
                {
                    // Only IOException is swallowed here; other exceptions reach the caller.
                    File.AppendAllText(Config.GetLocalFolder(true) + "loader.log", line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // No local folder yet: the console keeps the line.
                }
            }
        }

        public static void ShowError(string message)
        {
            Log(message, "Error");
            Show(message);
        }

        public static void ShowExceptionError(Exception ex)
        {
            Log(ex.ToString(), "Error");
            Show("Une erreur est survenue :\n" + ex.Message);
        }

        /// <summary>
        /// Shows the error box on the thread of the open windows, whatever thread reports it.
        /// </summary>
        private static void Show(string message)
        {
            // The first form with a live handle owns the box. Invoke blocks the reporting thread
            // until the box is dismissed. With no such form it shows unowned on the calling
            // thread.
            Form owner = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && !f.IsDisposed);
            if (owner != null && owner.InvokeRequired)
                owner.Invoke((MethodInvoker)(() => MessageBox.Show(owner, message, "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            else
                MessageBox.Show(message, "Erreur", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The key when given, else the session (cookie, or the signed-in one).
        /// </summary>
        private static void Authorize(HttpRequestMessage request, string key, string cookie = null)
        {
            // A null cookie means the signed-in session. A non-empty key wins over any cookie;
            // with neither, no auth header is sent.
            cookie = cookie ?? Config.GetAuthCookie();
            if (!string.IsNullOrEmpty(key))
                request.Headers.Add("X-Api-Key", key);
            else if (cookie != "")
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", cookie);
        }

        /// <summary>
        /// GET of a JSON document, null when the request fails.
        /// </summary>
        public static dynamic LoadJSON(string url, string key = "", string cookie = null, bool anonymous = false)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
                if (!anonymous)
                    Authorize(request, key, cookie);
                // Result blocks until the response arrives; a transport failure surfaces here as
                // an exception and falls to the catch.
                HttpResponseMessage response = http.SendAsync(request).Result;
                string body = response.Content.ReadAsStringAsync().Result;
                Log("GET " + url + " : " + (int)response.StatusCode, "Program");
                // Any non-success status gives null just like a network failure; the status code
                // appears only in the log.
                return response.IsSuccessStatusCode ? JsonConvert.DeserializeObject(body) : null;
            }
            catch (Exception ex)
            {
                Log("GET " + url + " : " + ex.Message, "Program");
                return null;
            }
        }

        private static async Task<string> SendAsync(HttpMethod method, string url, HttpContent content, string key)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = content };
                Authorize(request, key);
                // ConfigureAwait(false) keeps the continuation off the UI thread, so the callers
                // that block on Result from the UI thread do not deadlock.
                HttpResponseMessage response = await http.SendAsync(request).ConfigureAwait(false);
                string answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                Log(method + " " + url + " : " + (int)response.StatusCode, "Program");
                return response.IsSuccessStatusCode ? answer : null;
            }
            catch (Exception ex)
            {
                Log(method + " " + url + " : " + ex.Message, "Program");
                return null;
            }
        }

        public static Task<string> sendPostRequestAsync(string url, Dictionary<string, string> fields)
        {
            return SendAsync(HttpMethod.Post, url, new FormUrlEncodedContent(fields), Config.GetAPIKey());
        }

        public static Task<string> sendJSONRequestAsync(string url, object body, string method = "POST", string key = null)
        {
            // A null body sends no content, as the DELETE and confirm calls do.
            HttpContent content = body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Only a null key falls back to the API key; an empty key reaches Authorize, which
            // then uses the session.
            return SendAsync(new HttpMethod(method), url, content, key ?? Config.GetAPIKey());
        }

        public static async Task<Stream> FileStreamAsync(string url)
        {
            // The whole file is buffered in memory so the returned stream is seekable and outlives
            // the connection. Failures are not caught and reach the caller.
            MemoryStream stream = new MemoryStream();
            using (Stream remote = await http.GetStreamAsync(url).ConfigureAwait(false))
                await remote.CopyToAsync(stream).ConfigureAwait(false);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        public static long GetFileSize(Uri uri)
        {
            try
            {
                HttpResponseMessage response = http.SendAsync(new HttpRequestMessage(HttpMethod.Head, uri)).Result;
                // 0 covers a failed request, an unknown length and an empty file alike.
                return response.IsSuccessStatusCode ? response.Content.Headers.ContentLength ?? 0 : 0;
            }
            catch (Exception ex)
            {
                Log("HEAD " + uri + " : " + ex.Message, "Program");
                return 0;
            }
        }

        public static dynamic GetAPIPackages(string key) => LoadJSON(Config.api_packages, key);
        public static dynamic GetGroups() => LoadJSON(Config.api_groups, Config.GetAPIKey());
        public static dynamic GetQuizzes() => LoadJSON(Config.api_quizzes, Config.GetAPIKey());
        public static dynamic GetVideos() => LoadJSON(Config.api_videos, Config.GetAPIKey());

        public static void PingLoaderAsync(string type)
        {
            // Not awaited: failures show only in the log.
            sendJSONRequestAsync(Config.api_ping_loader, new M360LoaderPing(type));
        }

        public static void PingDeviceAsync(string key, M360Device device)
        {
            sendJSONRequestAsync(Config.api_ping_device, new { device.serial, device.type, version = device.app_version }, "POST", key);
        }

        public static void ContentEvent(M360Device device)
        {
            sendJSONRequestAsync(Config.api_event_content, new { device.serial, device.contentHash });
        }

        /// <summary>
        /// Despite the name this blocks on Result; true means the API answered with a success
        /// status.
        /// </summary>
        public static bool EventAsync(M360Device device, MTEvent e, string url)
        {
            return sendJSONRequestAsync(url, new { device.serial, e.entries }).Result != null;
        }

        public static bool LinkDeviceAsync(string key, M360Device device, M360Prep order)
        {
            return sendJSONRequestAsync(string.Format(Config.api_order_devices, order.id), new { device.serial, device.type, clientNumber = device.client_number }, "POST", key).Result != null;
        }

        public static bool UnLinkDeviceAsync(string key, M360Device device, M360Prep order)
        {
            return sendJSONRequestAsync(string.Format(Config.api_order_device, order.id, device.serial), null, "DELETE", key).Result != null;
        }

        public static bool ConfirmOrderAsync(string key, M360Prep order)
        {
            return sendJSONRequestAsync(string.Format(Config.api_order_confirm, order.id), null, "POST", key).Result != null;
        }

        public static bool DeleteParcelAsync(string key, M360Parcel parcel)
        {
            return sendJSONRequestAsync(string.Format(Config.api_parcel, parcel.id), null, "DELETE", key).Result != null;
        }

        public static bool ConfirmParcelAsync(string key, M360Parcel parcel)
        {
            return sendJSONRequestAsync(string.Format(Config.api_parcel_ship, parcel.id), new { trackingNumber = parcel.number }, "POST", key).Result != null;
        }

        /// <summary>
        /// The signed-in account's headsets; store puts their serials into Config.devices.
        /// </summary>
        public static List<M360Device> GetClientDevices(bool store)
        {
            List<M360Device> list = new List<M360Device>();
            // No key is passed, so the session cookie authorizes this call.
            dynamic data = LoadJSON(Config.api_client_devices);
            // Cleared before the fetch result is known, so a failed fetch leaves Config.devices
            // empty.
            if (store)
                Config.devices.Clear();
            if (data != null)
            {
                foreach (dynamic item in data)
                {
                    M360Device device = new M360Device();
                    device.load_JSON(item);
                    list.Add(device);
                    if (store)
                        Config.devices.Add(device.serial);
                }
            }
            return list;
        }

        public static AdbSocket getAdbSocket()
        {
            return new AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort));
        }

        public static void LoadDevices()
        {
            try
            {
                // The list is replaced only after adb answers; on failure the previous list stays.
                List<DeviceData> found = new AdbClient().GetDevices();
                lock (devices)
                {
                    devices.Clear();
                    devices.AddRange(found);
                }
            }
            catch (Exception ex)
            {
                Log("Could not list devices : " + ex.Message, "Program");
            }
        }

        public static DeviceData getDevice(string serial)
        {
            lock (devices)
                return devices.Find(d => d.Serial == serial);
        }

        public static void addDevice(DeviceData device)
        {
            lock (devices)
            {
                // At most one entry per serial: adding again replaces the old entry.
                devices.RemoveAll(d => d.Serial == device.Serial);
                devices.Add(device);
            }
        }

        public static void removeDevice(DeviceData device)
        {
            lock (devices)
                devices.RemoveAll(d => d.Serial == device.Serial);
        }

        /// <summary>
        /// Names from the API come HTML-encoded ("&amp;eacute;"); this gives the text to show.
        /// </summary>
        public static string html_decode(string name) => WebUtility.HtmlDecode(name);

        public static string human_size(long bytes)
        {
            string[] units = { "o", "Ko", "Mo", "Go", "To" };
            double size = bytes;
            int unit = 0;
            // 1536 gives 1.5 Ko, shown with the current culture's decimal separator. Sizes above
            // To stay in To.
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("0.##") + " " + units[unit];
        }

        public static string sha256_hash(string value)
        {
            using (SHA256 sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
        }

        public static bool hasWriteAccessToFolder(string folder)
        {
            try
            {
                // A random name leaves existing files untouched; only an actual write proves
                // access.
                string probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Free bytes of the drive (mount point) holding the path, which need not exist yet.
        /// </summary>
        public static long getTotalFreeSpace(string path)
        {
            // The path need not exist: drives are matched by root prefix, and the longest root
            // wins, so a volume mounted under another root is chosen. Returns 0 when no ready
            // drive matches.
            string full = Path.GetFullPath(path);
            DriveInfo drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && full.StartsWith(d.RootDirectory.FullName, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
            return drive != null ? drive.AvailableFreeSpace : 0;
        }
    }
}
