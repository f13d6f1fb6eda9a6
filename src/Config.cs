using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Assembly_CSharp
{
    /// <summary>
    /// Settings and shared state. Settings are "key=value" lines of one plain file, written by the
    /// Set* members; everything else lives for the run only.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// loader_build and loader_revision form the version shown in AboutForm.
        /// </summary>
        public static readonly int loader_build = 100;
        public static readonly int loader_revision = 0;

        /// <summary>
        /// Path of the settings file, under the user's roaming application data.
        /// </summary>
        public static string settings_file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Loader360", "settings.ini");
        /// <summary>
        /// Locked in Load, Get and Set because DeviceControl worker threads read settings such as
        /// the API key.
        /// </summary>
        private static readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public static bool restart;
        public static List<string> subscriptions = new List<string>();
        public static List<string> devices = new List<string>();
        public static Dictionary<string, string> allowed_devices = new Dictionary<string, string>();
        public static Dictionary<string, string> delivery_services = new Dictionary<string, string>();
        // Keyed by priority, so Values come in order of preference.
        internal static SortedDictionary<int, VideoFormat> VideoFormats = new SortedDictionary<int, VideoFormat>();
        // Device type -> kiosk flag -> (local path, version).
        public static Dictionary<string, Dictionary<bool, Tuple<string, string>>> packages = new Dictionary<string, Dictionary<bool, Tuple<string, string>>>();
        public static List<string> can_kiosk = new List<string>();

        public const string package_name = "com.norlerio.metiers360";
        public const string remote_folder = "/sdcard/Android/data/" + package_name + "/files/";
        public const string folder_groups = "groups";
        public const string folder_quizzes = "quizzes";
        public const string folder_videos = "videos";
        public const string folder_packages = "packages";
        public const string device_serial_file = "device.dat";
        public const string device_date_hash_file = "time.dat";
        public const string device_content_hash_file = "content.dat";
        public const string events_videos_file = "events_videos.dat";
        public const string events_quizzes_file = "events_quizzes.dat";
        public const string events_groups_file = "events_groups.dat";

        /// <summary>
        /// These properties are re-read on every access, so a value written by Set is seen at once.
        /// </summary>
        public static string global_mode => Get("mode", "client");
        /// <summary>
        /// Names are appended directly, so api_url must end with "/": "…/api/" + "login" gives
        /// "…/api/login". When it is unset, every endpoint becomes a bare relative path such as
        /// "login".
        /// </summary>
        public static string api_url => Get("api_url");
        public static string api_login => api_url + "login";
        public static string api_video_formats => api_url + "videoformats";
        public static string api_device_types => api_url + "devicetypes";
        public static string api_delivery_services => api_url + "deliveryservices";
        public static string api_packages => api_url + "packages";
        public static string api_groups => api_url + "groups";
        public static string api_quizzes => api_url + "quizzes";
        public static string api_videos => api_url + "videos";
        /// <summary>
        /// The {0} and {1} placeholders are filled with string.Format, e.g. a device serial and a
        /// quiz id.
        /// </summary>
        public static string api_device_groups => api_url + "devices/{0}/groups";
        public static string api_device_quizzes => api_url + "devices/{0}/quizzes";
        public static string api_device_quiz => api_url + "devices/{0}/quizzes/{1}";
        public static string api_device_videos => api_url + "devices/{0}/videos";
        public static string api_device_account => api_url + "devices/{0}/account";
        public static string api_subscription_groups => api_url + "subscriptions/{0}/groups";
        public static string api_subscription_quizzes => api_url + "subscriptions/{0}/quizzes";
        public static string api_subscription_videos => api_url + "subscriptions/{0}/videos";
        public static string api_subscription_account => api_url + "subscriptions/{0}/account";
        public static string api_event_video => api_url + "events/video";
        public static string api_event_quiz => api_url + "events/quiz";
        public static string api_event_group => api_url + "events/group";
        public static string api_event_content => api_url + "events/content";
        public static string api_ping_loader => api_url + "ping/loader";
        public static string api_ping_device => api_url + "ping/device";
        public static string api_ninox => api_url + "ninox";
        public static string api_orders => api_url + "orders";
        public static string api_order_devices => api_url + "orders/{0}/devices";
        public static string api_order_device => api_url + "orders/{0}/devices/{1}";
        public static string api_order_confirm => api_url + "orders/{0}/confirm";
        public static string api_order_parcels => api_url + "orders/{0}/parcels";
        public static string api_parcel => api_url + "parcels/{0}";
        public static string api_parcel_ship => api_url + "parcels/{0}/ship";
        public static string api_client_devices => api_url + "account/devices";
        public static string api_returns => api_url + "returns";
        public static string loader_url_base => api_url;
        public static string loader_url_logistic => api_url + "loader/logistic/{0}";
        public static string loader_url_client => api_url + "loader/client/{0}";

        public static void Load()
        {
            lock (settings)
            {
                // Cleared first, so a reload drops keys that were removed from the file.
                settings.Clear();
                if (File.Exists(settings_file))
                {
                    foreach (string line in File.ReadAllLines(settings_file))
                    {
                        // Only the first '=' splits the line, so "api_key=a=b" gives key "api_key"
                        // and value "a=b".
                        int i = line.IndexOf('=');
                        // Lines with no '=' or an empty key (i == 0) are skipped. When a key
                        // appears twice, the later line wins.
                        if (i > 0)
                            settings[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                    }
                }
            }
        }

        private static string Get(string key, string fallback = "")
        {
            // A stored empty value counts as missing, so delete_unused_files saved as "" still
            // reads as true.
            lock (settings)
                return settings.TryGetValue(key, out string value) && value != "" ? value : fallback;
        }

        private static void Set(string key, string value)
        {
            lock (settings)
            {
                // A null value is stored as "", which Get then treats as unset.
                settings[key] = value ?? "";
                // WriteAllLines does not create folders, so the folder is made first.
                Directory.CreateDirectory(Path.GetDirectoryName(settings_file));
                // The whole file is rewritten from memory on each Set. Hand edits made since the
                // last Load, and lines without '=', are lost.
                File.WriteAllLines(settings_file, settings.Select(s => s.Key + "=" + s.Value));
            }
        }

        public static string GetLocalFolder(bool separator)
        {
            // Trailing slashes are trimmed, so separator adds exactly one: "D:\Data\" gives
            // "D:\Data" or "D:\Data\".
            string folder = Get("local_folder", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Loader360")).TrimEnd('/', '\\');
            return separator ? folder + Path.DirectorySeparatorChar : folder;
        }

        public static void SetLocalFolder(string folder) => Set("local_folder", folder);

        public static string GetADBPath() => Get("adb_path");

        /// <summary>
        /// check = false saves a path whose file is not written yet (UpdateForm sets it before
        /// unpacking ADB).
        /// </summary>
        public static bool SetADBPath(string path, bool check = true)
        {
            if (check && !File.Exists(path))
                return false;
            Set("adb_path", path);
            return true;
        }

        public static string GetAPIKey() => Get("api_key");
        public static void SetAPIKey(string key) => Set("api_key", key);
        public static string GetAuthUser() => Get("auth_user");
        public static void SetAuthUser(string user) => Set("auth_user", user);
        public static string GetAuthCookie() => Get("auth_cookie");
        public static void SetAuthCookie(string cookie) => Set("auth_cookie", cookie);

        public static string GetWifiSSID() => Get("wifi_ssid");
        public static string GetWifiWPA() => Get("wifi_wpa");
        /// <summary>
        /// Only lowercase "true" counts; "True" reads as false.
        /// </summary>
        public static bool GetSkipAppUpdate() => Get("skip_app_update") == "true";
        public static bool GetSkipContentUpdate() => Get("skip_content_update") == "true";
        public static bool GetSkipAPKUpdate() => Get("skip_apk_update") == "true";
        public static bool GetDeleteUnusedFiles() => Get("delete_unused_files", "true") == "true";
        /// <summary>
        /// int.Parse throws FormatException on a non-numeric value. No range is enforced.
        /// </summary>
        public static int GetMaxDownloads() => int.Parse(Get("max_downloads", "4"));
        public static bool use_order_numbers => Get("use_order_numbers") == "true";
        /// <summary>
        /// "a,,b" gives [a, b], but "a, ,b" keeps an empty entry, because blank items are removed
        /// only before trimming. An unset value gives an empty list.
        /// </summary>
        public static List<string> PreloadDeviceTypes => Get("preload_device_types").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToList();

        public static Tuple<string, string> GetPackage(string type, bool kiosk)
        {
            // Returns null for a null type or when no package is registered for that type and
            // kiosk flag, so callers must check.
            if (type != null && packages.TryGetValue(type, out var byKiosk) && byKiosk.TryGetValue(kiosk, out var package))
                return package;
            return null;
        }

        public static void SetPackage(string type, string path, string version, bool kiosk)
        {
            // The inner map is created on the first package of a type. A second call with the same
            // type and kiosk flag replaces the entry.
            if (!packages.ContainsKey(type))
                packages[type] = new Dictionary<bool, Tuple<string, string>>();
            packages[type][kiosk] = Tuple.Create(path, version);
        }
    }
}
