/*
 * Installs the app on a connected headset over ADB, then syncs its content (groups, quizzes,
 * videos and account files) from the local content folder to the device. Device content that the
 * loaded lists no longer contain is deleted. Every file is queued first as an M360DevicePush; the
 * queue is then cut down by comparing sizes with what is already on the device. When a write test
 * fails, destinations are rerouted to a public folder. After a free-space check the files are
 * pushed one by one, and their sizes are checked again. The early returns and the exception
 * handlers clear is_busy. The progress callback reads the byte counters downloadedBytes,
 * totalBytes, currentBytes and currentPercent, which this method updates. installThread no longer
 * being alive is treated as a cancel request at each checkpoint.
 */
using Newtonsoft.Json;
using SharpAdbClient;
using SharpAdbClient.DeviceCommands;
using SharpAdbClient.Exceptions;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Assembly_CSharp {
    public partial class DeviceControl : UserControl {
        /// <summary>
        /// A non-empty customAPK is a local APK path that is installed instead of the configured
        /// package. With update_content false, the whole content sync is skipped and the method
        /// goes straight to the finalisation steps. The method blocks throughout: on installs, on
        /// the Wi-Fi wait, on downloads and pushes, and at the end until the reload thread has
        /// finished.
        /// </summary>
        public void UpdateDevice(string customAPK = "", bool update_content = true) {
            // Later steps call adbManager.InstallPackage, so the device is loaded first if that
            // manager does not exist yet.
            if (m360Device.adbManager == null) {
                LoadDevice();
            }

            is_busy = true;
            // This token is passed to every Push call, so cancelling it can stop a transfer that
            // is in progress, not only between files.
            cancellationTokenSource = new CancellationTokenSource();
            // A fresh log is created for this run; its new_version is filled in only when the
            // configured package is installed.
            loaderLog = new LoaderLog(m360Device);

            SetProgress(-1);
            // All eight action buttons are disabled for the run; nothing in this method enables
            // them again.
            SetButton("link", false);
            SetButton("unlink", false);
            SetButton("install", false);
            SetButton("uninstall", false);
            SetButton("update", false);
            SetButton("reset", false);
            SetButton("kiosk", false);
            SetButton("unkiosk", false);
            SetStatus("Installation...");

            try {
                Log("Device Type " + m360Device.type);
                // On a "Pacific" device the system shell package is enabled before the install,
                // and it is disabled again near the end when the app becomes the home activity.
                // Failures in this block are only logged, and the run goes on.
                if (m360Device.type == "Pacific") {
                    m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "pm enable com.oculus.vrshell", null);
                    Log("PM Enable vrshell");
                }

                // The app is stopped before its APK and its data files are replaced.
                m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "am force-stop " + Config.package_name, null);
            } catch (Exception e) {
                Log("something went wrong.");
                Log(e.Message);
            }

            // Wi-Fi setup runs only when an SSID is configured. It installs the helper APK stored
            // under the "ADB" package key, with kiosk mode off, and then starts its activity with
            // the SSID and an optional WPA password as intent extras.
            if (Config.GetWifiSSID() != "") {
                Log("Setting Wifi");
                Tuple<string, string> package_data = Config.GetPackage("ADB", false);
                if (package_data != null) {
                    Log("Installing " + Config.GetLocalFolder(true) + package_data.Item1);
                    try {
                        m360Device.adbManager.InstallPackage(Config.GetLocalFolder(true) + package_data.Item1, true);
                        if (Config.GetWifiWPA() != "") {
                            // ShellQuote keeps an SSID or password that contains spaces or quotes
                            // as a single shell argument.
                            m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "am start -n com.steinwurf.adbjoinwifi/com.steinwurf.adbjoinwifi.MainActivity -e ssid " + ShellQuote(Config.GetWifiSSID()) + " -e password_type WPA -e password " + ShellQuote(Config.GetWifiWPA()), null);
                        } else {
                            m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "am start -n com.steinwurf.adbjoinwifi/com.steinwurf.adbjoinwifi.MainActivity -e ssid " + ShellQuote(Config.GetWifiSSID()), null);
                        }

                        // Waits a fixed 10 seconds for the join to happen before the install goes
                        // on. The helper is uninstalled near the end of the run.
                        Thread.Sleep(10000);
                    } catch (Exception e) {
                        Log("Error : " + e.Message);
                    }
                } else {
                    Log("Package not found!");
                }
            }

            try {
                // These counters drive the progress bar; totalBytes is its denominator and is
                // summed only when the queue is filtered.
                downloadedBytes = 0L;
                totalBytes = 0L;
                List<M360DevicePush> copies = new List<M360DevicePush>();

                try {
                    // In "order" mode, the order decides kiosk mode. The flag is set before
                    // GetPackage because the package chosen depends on isKioskMode.
                    if (mode == "order") {
                        m360Device.isKioskMode = order.kiosk_mode;
                        if (order.kiosk_mode == true) {
                            m360Device.activateKiosk();
                        } else {
                            m360Device.deactivateKiosk();
                        }
                    }

                    Tuple<string, string> package_data = Config.GetPackage(m360Device.type, m360Device.isKioskMode);
                    // A custom APK takes precedence, and the version fields are only set for the
                    // configured package. When neither exists, an error is shown but the run still
                    // goes on to the content sync. A PackageInstallationException is logged and
                    // skipped; other exceptions reach the outer handlers.
                    if (customAPK != "") {
                        m360Device.adbManager.InstallPackage(customAPK, true);
                    } else if (package_data != null) {
                        m360Device.installed_app_version = package_data.Item2;
                        loaderLog.new_version = package_data.Item2;
                        Program.PingLoaderAsync("install_app");
                        Log("Installing " + Config.GetLocalFolder(true) + package_data.Item1);
                        m360Device.adbManager.InstallPackage(Config.GetLocalFolder(true) + package_data.Item1, true);
                    } else {
                        Program.ShowError("Impossible de charger l'application sur ce casque.\nAPK manquant pour ce type d'appareil.");
                    }
                } catch (PackageInstallationException e) {
                    Log("app not installed (" + e.Message + "), skipping.");
                }

                // This is a cancel checkpoint: the busy flag is cleared and the method returns.
                // The same check is repeated before each costly stage.
                if (!installThread.IsAlive) {
                    is_busy = false;
                    return;
                }

                LoadVersion();
                if (update_content) {
                    SetStatus("Préparation...");
                    LoadContents();

                    // The loaded lists are dynamic JSON, and each one holds its items under a
                    // member of the same name (groups.groups and so on).
                    dynamic groups = loaded_groups;
                    dynamic quizzes = loaded_quizzes;
                    dynamic videos = loaded_videos;
                    dynamic account = LoadAccount();

                    // These lists are filled from the device's directory listings. Every id that
                    // the loaded content still has is removed from them, and whatever ids are left
                    // over are deleted from the device with rm -rf.
                    List<string> existing_group_ids = new List<string>();
                    List<string> existing_quizz_ids = new List<string>();
                    List<string> existing_video_ids = new List<string>();

                    if (!installThread.IsAlive) {
                        is_busy = false;
                        return;
                    }

                    // The serial file is always queued; whether it is actually sent is decided
                    // later by the size comparison.
                    copies.Add(new M360DevicePush(new MTDevice(m360Device), Config.remote_folder + Config.device_serial_file, "", false, true));

                    try {
                        DateTime subscriptionEnd = new DateTime();
                        CultureInfo ci = CultureInfo.InvariantCulture;
                        // If the subscription end does not parse, TryParse leaves subscriptionEnd
                        // at its default value. Any exception, such as a missing account field,
                        // drops the date hash file silently.
                        DateTime.TryParse((string)account.subscriptionEnd, ci, DateTimeStyles.None, out subscriptionEnd);
                        copies.Add(new M360DevicePush(new TimeData(m360Device, subscriptionEnd), Config.remote_folder + Config.device_date_hash_file, "", true, false));
                    } catch (Exception) {

                    }

                    Log("Storing calculated hash : " + m360Device.contentHash);
                    copies.Add(new M360DevicePush(new MTContentHash(m360Device.contentHash), Config.remote_folder + Config.device_content_hash_file, "", true, false));

                    // Each listing opens its own sync session. Entry names are used as ids, with
                    // "." and ".." skipped.
                    using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                        IEnumerable<SharpAdbClient.FileStatistics> files = syncService.GetDirectoryListing(Config.remote_folder + Config.folder_groups);
                        foreach (SharpAdbClient.FileStatistics file in files) {
                            if (file.ToString() != "." && file.ToString() != "..") {
                                existing_group_ids.Add(file.ToString());
                            }
                        }
                    }

                    if (!installThread.IsAlive) {
                        is_busy = false;
                        return;
                    }
                    using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                        IEnumerable<SharpAdbClient.FileStatistics> files = syncService.GetDirectoryListing(Config.remote_folder + Config.folder_quizzes);
                        foreach (SharpAdbClient.FileStatistics file in files) {
                            if (file.ToString() != "." && file.ToString() != "..") {
                                existing_quizz_ids.Add(file.ToString());
                            }
                        }
                    }

                    if (!installThread.IsAlive) {
                        is_busy = false;
                        return;
                    }
                    using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                        IEnumerable<SharpAdbClient.FileStatistics> files = syncService.GetDirectoryListing(Config.remote_folder + Config.folder_videos);
                        foreach (SharpAdbClient.FileStatistics file in files) {
                            if (file.ToString() != "." && file.ToString() != "..") {
                                existing_video_ids.Add(file.ToString());
                            }
                        }
                    }

                    if (!installThread.IsAlive) {
                        is_busy = false;
                        return;
                    }

                    // The account background is downloaded synchronously. A failed download
                    // surfaces through Wait and is handled by the general handler at the end.
                    Task<Stream> task = Program.FileStreamAsync((string)account.links.background);
                    task.Wait();
                    copies.Add(new M360DevicePush(task.Result, Config.remote_folder + "background.jpg", "", false, false));

                    // GROUPS
                    using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                        // For each group whose local folder exists, a new data.dat descriptor is
                        // queued and compared with the one on the device. It is force-copied when
                        // ShouldForceCopy asks for it, even if its size is unchanged.
                        if (groups != null && groups.groups != null) {
                            Log("found " + groups.groups.Count + " groups.");
                            foreach (dynamic group in groups.groups) {
                                String group_source_folder = Config.GetLocalFolder(true) + Config.folder_groups + "\\" + group.id + "\\";
                                String group_destination_folder = Config.remote_folder + Config.folder_groups + "/" + group.id + "/";

                                if (Directory.Exists(group_source_folder)) {
                                    MTGroupDescriptor existing_descriptor = (MTGroupDescriptor)ReadExistingDescriptor(group_destination_folder + "data.dat");
                                    MTGroupDescriptor new_descriptor = new MTGroupDescriptor();
                                    new_descriptor.LoadJson(group);
                                    copies.Add(new M360DevicePush(new_descriptor, group_destination_folder + "data.dat", (string)group.name, new_descriptor.ShouldForceCopy(existing_descriptor), false));

                                    // Group id 0 gets its background from its links. When that
                                    // link is empty, the background file on the device is removed
                                    // instead.
                                    if (group.id == 0) {
                                        if (group.links.background != "" && group.links.background != null) {
                                            Task<Stream> backgroundTask = Program.FileStreamAsync((string)group.links.background);
                                            backgroundTask.Wait();
                                            copies.Add(new M360DevicePush(backgroundTask.Result, group_destination_folder + "background.jpg", "", false, false));
                                        } else {
                                            m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "rm " + ShellQuote(group_destination_folder + "background.jpg"), null);
                                        }
                                    }

                                    foreach (string source_path in Directory.GetFiles(group_source_folder)) {
                                        // Directory.GetFiles returns full paths, so replacing the
                                        // local folder prefix gives the device path. The listing
                                        // is not recursive, so no backslash remains after the
                                        // replacement.
                                        string destination_path = source_path.Replace(group_source_folder, group_destination_folder);
                                        // data.dat is skipped here because it was already queued
                                        // from the descriptor. For group 0, background.jpg is
                                        // skipped as well because the downloaded background
                                        // replaces it.
                                        if (source_path.Replace(group_source_folder, "") != "data.dat" && !(group.id == 0 && source_path.Replace(group_source_folder, "") == "background.jpg")) {
                                            copies.Add(new M360DevicePush(source_path, destination_path, (string)group.name, false, false));
                                        }
                                    }
                                } else {
                                    // A missing local folder shows an error and calls Cancel. The
                                    // group's id is still removed from the delete list below.
                                    Program.ShowError("Impossible de trouver les données du groupe #" + group.id + ".\nVeuillez mettre à jour les données.");
                                    Cancel();
                                }

                                // The id is removed whether or not its local folder existed, so
                                // the content already on the device is kept.
                                existing_group_ids.Remove((string)group.id);
                            }
                        }
                    }

                    foreach (string id in existing_group_ids) {
                        Log("removing group " + id);
                        m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "rm -rf " + ShellQuote(Config.remote_folder + Config.folder_groups + "/" + id), null);
                    }

                    List<M360DevicePush> pushes = new List<M360DevicePush>();
                    // Free space is read once, before any push, and is used in the check after
                    // filtering.
                    long bytesLeft = m360Device.get_storage_left();
                    long bytesToAdd = 0L;

                    using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                        // QUIZZES
                        if (quizzes != null && quizzes.quizzes != null) {
                            Log("found " + quizzes.quizzes.Count + " quizzes.");
                            foreach (dynamic quiz in quizzes.quizzes) {
                                // Quizzes without an id are skipped entirely. A quiz loaded
                                // without its questions is loaded again by its integer id. If that
                                // load yields nothing usable, nothing is queued, but the id has
                                // already left the delete list, so the device copy stays.
                                if (quiz.id != null) {
                                    existing_quizz_ids.Remove((string)quiz.id);
                                    String quiz_source_folder = Config.GetLocalFolder(true) + Config.folder_quizzes + "\\" + quiz.id + "\\";
                                    String quiz_destination_folder = Config.remote_folder + Config.folder_quizzes + "/" + quiz.id + "/";

                                    if (Directory.Exists(quiz_source_folder)) {
                                        QuizzDescriptor existing_descriptor = (QuizzDescriptor)ReadExistingDescriptor(quiz_destination_folder + "data.dat");
                                        QuizzDescriptor new_descriptor = new QuizzDescriptor();
                                        dynamic quiz_file = quiz;
                                        if (quiz_file.questions == null) {
                                            quiz_file = LoadQuiz((int)quiz.id);
                                        }

                                        if (quiz_file != null && quiz_file.id != null) {
                                            new_descriptor.LoadJson(quiz_file);
                                            copies.Add(new M360DevicePush(new_descriptor, quiz_destination_folder + "data.dat", (string)quiz.name, new_descriptor.ShouldForceCopy(existing_descriptor), false));

                                            string[] files = Directory.GetFiles(quiz_source_folder);
                                            foreach (string source_path in files) {
                                                string destination_path = source_path.Replace(quiz_source_folder, quiz_destination_folder);
                                                if (source_path.Replace(quiz_source_folder, "") != "data.dat") {
                                                    copies.Add(new M360DevicePush(source_path, destination_path, (string)quiz.name, false, false));
                                                }
                                            }
                                        }
                                    } else {
                                        Program.ShowError("Impossible de trouver les données du quiz «" + quiz.name + "».\nVeuillez mettre à jour les données.");
                                        Cancel();
                                    }
                                }
                            }
                        }

                        // Quiz removals run before the videos are processed, inside the same sync
                        // session.
                        foreach (string id in existing_quizz_ids) {
                            Log("removing quiz " + id);
                            m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "rm -rf " + ShellQuote(Config.remote_folder + Config.folder_quizzes + "/" + id), null);
                        }

                        // VIDEOS
                        if (videos != null && videos.videos != null) {
                            Log("found " + videos.videos.Count + " videos.");
                            foreach (dynamic video in videos.videos) {
                                if (video.id != null) {
                                    String video_source_folder = Config.GetLocalFolder(true) + Config.folder_videos + "\\" + video.id + "\\";
                                    String video_destination_folder = Config.remote_folder + Config.folder_videos + "/" + video.id + "/";
                                    existing_video_ids.Remove((string)video.id);

                                    if (Directory.Exists(video_source_folder)) {
                                        MTVideoDescriptor existing_descriptor = (MTVideoDescriptor)ReadExistingDescriptor(video_destination_folder + "data.dat");
                                        MTVideoDescriptor new_descriptor = new MTVideoDescriptor();
                                        new_descriptor.LoadJson(video);
                                        copies.Add(new M360DevicePush(new_descriptor, video_destination_folder + "data.dat", (string)video.name, new_descriptor.ShouldForceCopy(existing_descriptor), false));

                                        List<string> video_files = Directory.GetFiles(video_source_folder).ToList<string>();
                                        bool added_format = false;
                                        // This loop picks the single device video. Formats are
                                        // tried in the order of Config.VideoFormats. The first
                                        // format whose file exists, whose name matches a type
                                        // listed in video.video_files, and whose Devices include
                                        // this device type is pushed as video.mp4, and
                                        // added_format blocks any later match. Example: with
                                        // formats A then B, a video listing only B, and both A.mp4
                                        // and B.mp4 present, A is passed over and B.mp4 becomes
                                        // video.mp4.
                                        foreach (VideoFormat format in Config.VideoFormats.Values) {
                                            string video_file_path = video_source_folder + format.Name + ".mp4";
                                            // Every known format file is taken out of the generic
                                            // file list, even the ones not chosen and when the video
                                            // lists none, so the others are never copied under their
                                            // own names.
                                            if (video_files.Contains(video_file_path)) {
                                                video_files.Remove(video_file_path);
                                            }
                                            foreach (dynamic video_file in video.video_files) {
                                                if (File.Exists(video_file_path) && !added_format) {
                                                    if (format.Name == (string)video_file.type && format.Devices.Contains(m360Device.type)) {
                                                        Console.WriteLine("We need format " + format.Name + " for device " + m360Device.type);
                                                        copies.Add(new M360DevicePush(video_file_path, video_destination_folder + "video.mp4", (string)video.name, false, false));
                                                        added_format = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // Whatever files are left keep their own names on the
                                        // device, except data.dat, which is queued from the
                                        // descriptor.
                                        foreach (string video_file_path in video_files) {
                                            if (video_file_path.Replace(video_source_folder, "") != "data.dat") {
                                                copies.Add(new M360DevicePush(video_file_path, video_file_path.Replace(video_source_folder, video_destination_folder), (string)video.name, false, false));
                                            }
                                        }
                                    } else {
                                        Program.ShowError("Impossible de trouver les données de la vidéo «" + video.name + "».\nVeuillez mettre à jour les données.");
                                        Cancel();
                                    }
                                }
                            }
                        }

                        foreach (string id in existing_video_ids) {
                            Log("removing video " + id);
                            m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "rm -rf " + ShellQuote(Config.remote_folder + Config.folder_videos + "/" + id), null);
                        }

                        if (!installThread.IsAlive) {
                            Log("cancel has been requested, aborting.");
                            is_busy = false;
                            return;
                        }

                        // An entry is kept when it is forced, or when its size differs from the
                        // device file and its source does not end in .astc. As a result, a local
                        // .astc file is only sent as the companion of its base file. When
                        // "<source>.astc" exists, that companion is queued just before its base
                        // file, under the destination plus ".astc".
                        foreach (M360DevicePush push in copies) {
                            SharpAdbClient.FileStatistics stat = syncService.Stat(push.file_destination);
                            if (push.force_copy || push.filesize != stat.Size && (push.file_source == null || !push.file_source.EndsWith(".astc"))) {
                                Log("File to push : " + push.file_destination + " Source size : " + push.filesize.ToString() + " Destination size : " + stat.Size.ToString());
                                if (File.Exists(push.file_source + ".astc")) {
                                    M360DevicePush compressed_push = new M360DevicePush(push.file_source + ".astc", push.file_destination + ".astc", push.display_name, false, false);
                                    pushes.Add(compressed_push);
                                    totalBytes += compressed_push.filesize;
                                    // bytesToAdd is the net growth on the device. Example: a
                                    // 300-byte source over a 100-byte device file adds 200. A file
                                    // that shrinks makes the sum smaller.
                                    bytesToAdd += compressed_push.filesize - stat.Size;
                                }
                                pushes.Add(push);
                                totalBytes += push.filesize;
                                bytesToAdd += push.filesize - stat.Size;
                            }
                        }
                    }

                    bool use_public_folder_copy = false;
                    try {
                        using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                            Log("[Write Test] Testing folder...");
                            // The write test pushes 2 MiB of random bytes to install.dat. An error
                            // that mentions fchown or mkdir switches the run to the public folder;
                            // any other error is only logged and the normal path is kept.
                            byte[] bytes = new byte[2097152];
                            new Random().NextBytes(bytes);
                            MemoryStream stream = new MemoryStream(bytes);
                            syncService.Push(stream, Config.remote_folder + "install.dat", 777, DateTime.Now, null, cancellationTokenSource.Token);
                        }
                    } catch (Exception e) {
                        if (e.Message.Contains("fchown") || e.Message.Contains("mkdir")) {
                            Log("[Write Test] Using Public Folder Copy.");
                            use_public_folder_copy = true;
                        } else {
                            Log("[Write Test] An error occured:");
                            Log(e.Message);
                        }
                    }

                    // In public folder mode, each destination is renamed to the hex SHA-1 of its
                    // original path in UTF-8, plus ".dat", inside Documents. The mapping from
                    // original path to new name goes into an MTStorageDB, which is pushed as
                    // storage.db and always forced. db_files.Add throws when two entries share one
                    // destination.
                    if (use_public_folder_copy) {
                        Dictionary<String, String> db_files = new Dictionary<string, string>();
                        string remote_uri = "/storage/emulated/0/Documents/";
                        MTStorageDB newDB = new MTStorageDB();
                        foreach (M360DevicePush push in pushes) {
                            string hash = string.Concat(from b in new SHA1Managed().ComputeHash(System.Text.Encoding.UTF8.GetBytes(push.file_destination))
                                                        select b.ToString("x2")) + ".dat";

                            Log("Adding file to db : " + push.file_destination + " as " + hash);
                            db_files.Add(hash, push.file_destination);
                            newDB.Add(push.file_destination, hash);
                            push.file_destination = remote_uri + hash;
                        }
                        pushes.Add(new M360DevicePush(newDB, remote_uri + "storage.db", "", true, false));

                        using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                            // The queue is filtered again against the new destinations, and the
                            // totals are reset. The growth computed for the app folder is
                            // discarded.
                            copies = new List<M360DevicePush>(pushes);
                            pushes.Clear();
                            totalBytes = 0L;
                            bytesToAdd = 0L;

                            foreach (M360DevicePush push in copies) {
                                SharpAdbClient.FileStatistics stat = syncService.Stat(push.file_destination);
                                if (push.force_copy || push.filesize != stat.Size) {
                                    Log("File to push : " + push.file_destination + " Source size : " + push.filesize.ToString() + " Destination size : " + stat.Size.ToString());
                                    pushes.Add(push);
                                    totalBytes += push.filesize;
                                    bytesToAdd += push.filesize - stat.Size;
                                } else {
                                    Log(push.file_destination + " exists at " + stat.Size.ToString());
                                }
                            }
                        }

                        // The app is granted external storage access so it can read the rerouted
                        // files.
                        string command = "appops set --uid " + Config.package_name + " MANAGE_EXTERNAL_STORAGE allow";
                        m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, command, null);
                    }

                    SetProgress(0);
                    Log(totalBytes.ToString() + "bytes to copy.");
                    Log(bytesLeft.ToString() + "bytes left.");
                    Log(bytesToAdd.ToString() + "bytes to add.");

                    // The update is aborted only when the device would grow and would keep less
                    // than 50 MiB (52428800 bytes) free. Example: with 1000 MiB left, growth of
                    // 960 MiB exceeds 950 MiB, so the disk-space error is shown and the device is
                    // reloaded.
                    if (bytesToAdd > 0 && bytesToAdd > bytesLeft - 52428800) {
                        Program.ShowError("L'espace disque de votre casque est insuffisant pour effectuer la mise à jour.\nContactez le service clients pour obtenir de l'aide.");
                        is_busy = false;
                        loadThread = new Thread(LoadDevice);
                        loadThread.Start();
                        return;
                    }

                    // Holds the directories made during this run, so that each one is created only
                    // once.
                    List<String> created = new List<string>();

                    Program.PingLoaderAsync("start_update");

                    foreach (M360DevicePush push in pushes) {
                        using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                            // p is the percent done of the current file, and values that do not
                            // increase are ignored. Overall percent is (downloadedBytes +
                            // currentBytes × p / 100) × 100 / totalBytes. Example: with 400 of
                            // 1000 bytes already done and a 200-byte file at 50%, the bar shows
                            // 50.
                            Progress<int> progress = new Progress<int>(p => {
                                if (p > currentPercent) {
                                    float percentFloat = downloadedBytes + ((float)currentBytes) * p / 100;
                                    SetProgress((int)(100 * percentFloat / totalBytes));
                                    currentPercent = p;
                                }
                            });
                            if (push.display_name != "") {
                                SetStatus("Copie " + push.display_name);
                            } else {
                                SetStatus("Copie...");
                            }
                            currentBytes = push.filesize;
                            // Reset for each file so the callback accepts the new file's
                            // percentages from the start.
                            currentPercent = 0;

                            Log("Pushing file to " + push.file_destination + "(" + push.filesize.ToString() + ")");

                            // Only destinations under the package name get directories created.
                            // The loop walks up the parent directories until a path ends in
                            // "data", then reverses the list so that parents are made first.
                            // Example: /x/data/pkg/a/f.mp4 yields /x/data/pkg, then /x/data/pkg/a.
                            // Public-folder destinations skip this step.
                            string currentDir = Path.GetDirectoryName(push.file_destination);
                            List<String> createDirs = new List<string>();
                            if (currentDir.Contains(Config.package_name)) {
                                do {
                                    if (!created.Contains(currentDir)) {
                                        createDirs.Add(currentDir);
                                    }
                                    currentDir = Path.GetDirectoryName(currentDir);
                                } while (!currentDir.EndsWith("data"));
                                createDirs.Reverse();

                                foreach (string dir in createDirs) {
                                    try {
                                        Log("Creating directory " + dir);
                                        // The directory is recorded before mkdir runs, so one that
                                        // fails is not retried. GetDirectoryName can yield
                                        // backslashes, which the commands turn back into slashes.
                                        created.Add(dir);
                                        m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "mkdir " + ShellQuote(dir.Replace(@"\", "/")), null);
                                        m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "chmod 777 " + ShellQuote(dir.Replace(@"\", "/")) + " -R", null);
                                    } catch {

                                    }
                                }
                            }

                            // Entries with a source path are streamed straight from disk. Entries
                            // built from a stream (descriptors, downloads, the storage DB) are
                            // first written to a temporary file, and that file is deleted even if
                            // the push fails.
                            if (push.file_source != null) {
                                using (FileStream stream = File.Open(push.file_source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                                    Log("Pushing file " + push.file_destination);
                                    syncService.Push(stream, push.file_destination, 777, DateTime.Now, progress, cancellationTokenSource.Token);
                                    stream.Close();
                                };
                            } else {
                                string tmp_path = Path.GetTempFileName();
                                try {
                                    using (FileStream streamWrite = File.Open(tmp_path, FileMode.Open, FileAccess.Write)) {
                                        push.data_stream.CopyTo(streamWrite);
                                    }
                                    using (FileStream stream = File.Open(tmp_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                                        Log("Pushing file " + push.file_destination);
                                        syncService.Push(stream, push.file_destination, 777, DateTime.Now, progress, cancellationTokenSource.Token);
                                        stream.Close();
                                    };
                                } finally {
                                    File.Delete(tmp_path);
                                }
                            }
                            // Moves the progress base forward by the file's full size once its
                            // push returns.
                            downloadedBytes += push.filesize;

                            // A cancel checkpoint between files; a cancel in progress within a
                            // file is handled by the token.
                            if (!installThread.IsAlive) {
                                is_busy = false;
                                return;
                            }
                        }
                    }

                    Program.PingLoaderAsync("end_update");

                    Log("Files copied.");
                    SetStatus("Finalisation...");

                    // Permissions are set on the content folder once, after all files are copied.
                    m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "chmod 777 " + Config.remote_folder + " * -R", null);
                    Log("Rights set.");

                    using (SyncService syncService = new SyncService(new SharpAdbClient.AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
                        SetStatus("Vérification...");

                        int verification_errors = 0;
                        // Each pushed destination is checked with a stat and its size compared. A
                        // mismatch on an entry that is not marked ignore_verification shows its
                        // own error and is counted. A stat that throws is only logged.
                        foreach (M360DevicePush push in pushes) {
                            try {
                                SharpAdbClient.FileStatistics fileStatistics = syncService.Stat(push.file_destination);
                                Log("File " + push.file_destination + " is " + fileStatistics.Size.ToString() + " vs " + push.filesize.ToString());
                                if (fileStatistics.Size != push.filesize && !push.ignore_verification) {
                                    Program.ShowError("Erreur lors de la copie de " + push.file_destination + "\n" + fileStatistics.Size.ToString() + " bytes pushed vs " + push.filesize.ToString() + " bytes to push.");
                                    verification_errors += 1;
                                }
                            } catch (Exception e) {
                                Log(e.Message);
                            }
                        }

                        if (verification_errors > 0) {
                            Program.ShowError("Un ou plusieurs fichiers n'ont pas pu être copiés correctement.\nSi le problème persiste, contactez le service client.");
                        }
                    }
                }

                Thread.Sleep(1000);

                try {
                    // On "Pacific", the system shell is disabled and the app's player activity is
                    // set as the home activity. The output of both commands is captured and
                    // logged.
                    if (m360Device.type == "Pacific") {
                        ConsoleOutputReceiver disableOutput = new ConsoleOutputReceiver();
                        m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "pm disable com.oculus.vrshell", disableOutput);
                        Log("PM Disable vrshell : " + disableOutput.ToString());

                        ConsoleOutputReceiver homeOutput = new ConsoleOutputReceiver();
                        m360Device.adbClient.ExecuteShellCommand(m360Device.adbDevice, "cmd package set-home-activity " + Config.package_name + "/com.unity3d.player.UnityPlayerActivity", homeOutput);
                        Log("PM Set Home : " + homeOutput.ToString());
                    }
                } catch (Exception e) {
                    Log("Something went wrong!");
                    Log(e.Message);
                }

                // The Wi-Fi helper is removed whenever an SSID is configured, even if its install
                // failed, and errors are ignored.
                if (Config.GetWifiSSID() != "") {
                    try {
                        m360Device.adbManager.UninstallPackage("com.steinwurf.adbjoinwifi");
                    } catch {

                    }
                }

                SetProgress(-1);
                SetStatus("Ping...");
                // The ping and the link are started but not awaited.
                Program.PingDeviceAsync(Config.GetAPIKey(), m360Device);
                if (mode == "order") {
                    Program.LinkDeviceAsync(Config.GetAPIKey(), m360Device, order);
                }
                // is_busy is cleared before the reload starts. The method then polls every 50 ms
                // until LoadDevice has finished.
                is_busy = false;
                loadThread = new Thread(this.LoadDevice);
                loadThread.Start();
                SetProgress(0);
                while (loadThread.IsAlive) {
                    Thread.Sleep(50);
                }
            } catch (AdbException e) {
                // ADB and socket failures are logged and clear the busy flag, but unlike the
                // general handler below they do not start a reload.
                Log("something went wrong.");
                Log(e.Message);
                is_busy = false;
            } catch (SocketException e) {
                Log("something went wrong.");
                Log(e.Message);
                is_busy = false;
            } catch (Exception e) when (!(e is ThreadAbortException)) {
                // Any other failure (a local file, two pushes to one destination) ends the update
                // with an error and reloads the row, instead of killing the thread with the row
                // left busy.
                Program.ShowExceptionError(e);
                is_busy = false;
                loadThread = new Thread(LoadDevice);
                loadThread.Start();
            }
        }

        /// <summary>
        /// Wraps the value in single quotes and turns each inner quote into '\'' (close, escaped
        /// quote, reopen), so the shell sees a single literal argument. Example: a'b becomes
        /// 'a'\''b'. A null value gives ''.
        /// </summary>
        private static string ShellQuote(string value) {
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }
    }
}
