/*
 * Runs one update pass in a window. Creating the window handle starts a BackgroundWorker on
 * UpdateWorker. In loader-update mode it queues only the update.zip download. Otherwise it starts
 * loading threads such as LoadPackages and LoadQuizzes; these fill downloadQueue and existingFiles
 * under their locks and update the shared item counters. UpdateWorker then keeps only files that
 * are missing or have the wrong size, deletes files on disk that are no longer wanted, checks the
 * folder, free space and adb.exe, and calls CheckDownloads. CheckDownloads runs the downloads,
 * converts pictures to .astc, then either unpacks and launches the updater or closes the window.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Assembly_CSharp
{
    public partial class UpdateForm : Form
    {
        public long downloadedBytes;

        /// <summary>
        /// Sum of filesize over the downloads kept in the queue, or the loader archive size in
        /// update mode; it is the denominator of UpdateDownload's percentage and the amount checked
        /// against free disk space.
        /// </summary>
        public long totalBytes;

        /// <summary>
        /// Incremented by the loading threads once per listed item; divided by itemsTotal to draw
        /// progress while loading.
        /// </summary>
        private int itemsDone;

        private int itemsTotal;

        /// <summary>
        /// Each loading thread adds one when its request returned a list. Progress is drawn only
        /// when this equals loadingThreads.Count, so itemsTotal is complete first; while any thread
        /// got a null list, the bar stays in marquee.
        /// </summary>
        private int threadsRequestsDone;

        /// <summary>
        /// Read once at construction; CheckDownloads starts a new download only while fewer than
        /// this many are busy.
        /// </summary>
        private readonly int max_downloads = Config.GetMaxDownloads();

        /// <summary>
        /// Created in InitializeWorker. After loading it is replaced by a new list holding only the
        /// downloads still needed, and every later method reads that new list.
        /// </summary>
        protected List<M360Download> downloadQueue;

        /// <summary>
        /// Files found on disk under the content folders. Entries matched by a queued download are
        /// removed; whatever is left counts as unused.
        /// </summary>
        protected List<string> existingFiles;

        /// <summary>
        /// Set when the move dialog is cancelled or the application is about to exit;
        /// CheckDownloads stops converting pictures when it is set.
        /// </summary>
        public bool cancel;

        /// <summary>
        /// True once a loader update is chosen; content loading is then skipped and CheckDownloads
        /// unpacks update.zip instead of just closing.
        /// </summary>
        private bool updating;

        /// <summary>
        /// Sends build 1 instead of Config.loader_build to the loader URL and downloads the archive
        /// without asking.
        /// </summary>
        private bool force_update;

        private BackgroundWorker updateWorkerHandler;

        /// <summary>
        /// Only threads that were started are added, so the polling loop in UpdateWorker waits on
        /// exactly those.
        /// </summary>
        private readonly List<Thread> loadingThreads;

        private readonly List<Tuple<string, MTDownloadableItem>> filesToSerialize;

        /// <summary>
        /// Paths of downloaded .jpg or .png files waiting for conversion; recreated before the kept
        /// downloads are scanned.
        /// </summary>
        private List<string> pictures = new List<string>();

        private IContainer components;

        private ProgressBar progressBar1;

        private Label titleLabel;

        private Label statusLabel;

        private Label sizeLabel;

        private Button cancelButton;

        /// <summary>
        /// The worker is not started here but on HandleCreated, because its Invoke calls need the
        /// window handle to exist.
        /// </summary>
        public UpdateForm(bool force_update = false)
        {
            InitializeComponent();
            this.HandleCreated += InitializeWorker;
            cancel = false;
            updating = false;
            this.force_update = force_update;
            loadingThreads = new List<Thread>();
            filesToSerialize = new List<Tuple<string, MTDownloadableItem>>();
        }

        private void Log(string message)
        {
            Program.Log(message, "UpdateForm");
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Resets the byte counters and the queue, then starts the worker, whose exceptions reach
        /// UpdateWorkerCompleted.
        /// </summary>
        private void InitializeWorker(object sender, EventArgs e)
        {
            downloadedBytes = 0L;
            totalBytes = 0L;
            downloadQueue = new List<M360Download>();
            updateWorkerHandler = new BackgroundWorker();
            updateWorkerHandler.DoWork += UpdateWorker;
            updateWorkerHandler.RunWorkerCompleted += UpdateWorkerCompleted;
            updateWorkerHandler.WorkerSupportsCancellation = true;
            updateWorkerHandler.WorkerReportsProgress = true;
            updateWorkerHandler.RunWorkerAsync();
        }

        /// <summary>
        /// Only reports an exception thrown by UpdateWorker; closing the window is done by
        /// CheckDownloads, not here.
        /// </summary>
        private void UpdateWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Program.ShowExceptionError(e.Error);
                return;
            }
        }

        /// <summary>
        /// Recomputes progress from scratch by summing each queued download's downloaded bytes.
        /// While cancellation is pending, it also cancels every download it visits.
        /// </summary>
        public void UpdateDownload()
        {
            long bytes_done = 0L;
            foreach (M360Download download in downloadQueue)
            {
                bytes_done += download.downloaded;
                if (updateWorkerHandler.CancellationPending)
                {
                    download.Cancel();
                }
            }
            // The multiplication is done in long before the float division. For example,
            // 25,000,000 of 100,000,000 bytes gives 2,500,000,000 / 100,000,000 = 25.
            int progress = (int)((float)(100 * bytes_done) / totalBytes);
            try
            {
                SetProgress(progress);
                if (IsHandleCreated)
                {
                    // The label is set on the UI thread. The exception caught below is thrown when
                    // that thread can no longer process the call, and is only logged.
                    sizeLabel.Invoke((MethodInvoker)delegate
                    {
                        sizeLabel.Text = Program.human_size(bytes_done) + " / " + Program.human_size(totalBytes);
                    });
                }
            }
            catch (InvalidAsynchronousStateException ex)
            {
                Log(ex.Message);
            }
        }

        /// <summary>
        /// A negative value switches to marquee style, as UpdateWorker does with -1 at start. Other
        /// values are clamped to 100. Calls made before the handle exists are ignored, and calls
        /// after disposal are logged.
        /// </summary>
        private void SetProgress(int progress)
        {
            try
            {
                if (IsHandleCreated)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        if (progress < 0)
                        {
                            progressBar1.Style = ProgressBarStyle.Marquee;
                        }
                        else
                        {
                            progressBar1.Style = ProgressBarStyle.Continuous;
                            progressBar1.Value = Math.Min(progress, 100);
                        }
                    });
                }
            }
            catch (ObjectDisposedException ex)
            {
                Log(ex.ToString());
            }
        }

        /// <summary>
        /// Ignored until the window handle exists; otherwise the label is set on the UI thread.
        /// </summary>
        public void SetStatus(string status)
        {
            if (IsHandleCreated)
            {
                Invoke((MethodInvoker)delegate
                {
                    statusLabel.Text = status;
                });
            }
        }

        /// <summary>
        /// Starts at most one download per call: the first one that is ready and not busy, on its
        /// own thread. CheckDownloads calls this at most once per 50 ms pass, so starts are spread
        /// over passes.
        /// </summary>
        public void NextDownload()
        {
            foreach (M360Download download in downloadQueue)
            {
                lock (download.busylock)
                {
                    if (download.ready && !download.busy)
                    {
                        new Thread(download.Start).Start();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Skips a picture that already has a .astc file unless force is set, and returns whether
        /// it was queued. UpdateWorker deletes stale .astc files first, so re-downloaded pictures
        /// are queued again.
        /// </summary>
        private bool AddPictureToConvert(string path, bool force = false)
        {
            if (force || !File.Exists(path + ".astc"))
            {
                pictures.Add(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blocks the worker thread until the queue is drained. Each pass counts ready and busy
        /// downloads and starts one more if the busy count is under max_downloads. For example,
        /// with a limit of 3, 2 busy and 5 ready, one more starts this pass. The loop ends when
        /// none are ready and none are busy.
        /// </summary>
        public void CheckDownloads()
        {
            int checking_downloads;
            int count_downloads;
            do
            {
                count_downloads = 0;
                checking_downloads = 0;
                foreach (M360Download download in downloadQueue)
                {
                    lock (download.busylock)
                    {
                        if (download.ready)
                        {
                            count_downloads++;
                        }
                        if (download.busy)
                        {
                            checking_downloads++;
                        }
                    }
                }
                if (count_downloads > 0 && checking_downloads < max_downloads)
                {
                    NextDownload();
                }
                Thread.Sleep(50);
            } while (count_downloads > 0 || checking_downloads > 0);
            Log("Downloads complete!");
            // The encoder is looked for in ADB's folder; if it is absent, or no picture was
            // collected, conversion is skipped without a message.
            string astcenc = Path.GetDirectoryName(Config.GetADBPath()) + "/astcenc.exe";
            if (File.Exists(astcenc) && pictures.Count > 0)
            {
                SetStatus("Compilation des textures");
                SetProgress(0);
                int i = 0;
                foreach (string jpg in pictures)
                {
                    string target = jpg + ".astc";
                    string source = jpg;
                    Log("Found Picture File " + jpg);
                    // Pictures that already have a target are skipped without advancing i, so the
                    // bar and the label may stop short of the total.
                    if (!File.Exists(target))
                    {
                        Log("Should convert " + jpg);
                        // The first four bytes of a PNG file are 0x89 followed by "PNG", so a PNG
                        // stored under a .jpg name ends in "png" here after lowercasing.
                        byte[] buffer = new byte[4];
                        using (FileStream fs = new FileStream(jpg, FileMode.Open, FileAccess.Read))
                        {
                            fs.Read(buffer, 0, 4);
                        }
                        if (Encoding.ASCII.GetString(buffer).ToLower().EndsWith("png"))
                        {
                            // A PNG is given a .png name for the encoder and moved back to the
                            // .jpg name after conversion.
                            File.Move(jpg, jpg.Replace(".jpg", ".png"));
                            source = jpg.Replace(".jpg", ".png");
                        }
                        Process astcencProcess = new Process();
                        astcencProcess.StartInfo.FileName = astcenc;
                        // -cl compresses a low dynamic range image, 6x6 is the block size,
                        // -thorough selects a slower, higher-quality search, and -yflip flips the
                        // image vertically.
                        astcencProcess.StartInfo.Arguments = "-cl \"" + source + "\" \"" + target + "\" 6x6 -thorough -yflip";
                        astcencProcess.StartInfo.CreateNoWindow = true;
                        astcencProcess.StartInfo.UseShellExecute = false;
                        astcencProcess.StartInfo.RedirectStandardOutput = true;
                        astcencProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        astcencProcess.Start();
                        // Waits for each encoder run, so only one picture is converted at a time.
                        astcencProcess.WaitForExit();
                        if (source.EndsWith(".png"))
                        {
                            File.Move(source, jpg);
                        }
                        // Returning here leaves the window open and skips the update and close
                        // steps below.
                        if (cancel)
                        {
                            return;
                        }
                        SetProgress((int)(100f * ++i / pictures.Count));
                        if (IsHandleCreated)
                        {
                            sizeLabel.Invoke((MethodInvoker)delegate
                            {
                                sizeLabel.Text = i + " / " + pictures.Count;
                            });
                        }
                    }
                }
            }
            // Update mode: unpack update.zip into an update folder next to the executable, launch
            // the updater from it, then exit.
            if (updating)
            {
                string update_folder = Application.StartupPath + "\\update";
                string update_zip = Application.StartupPath + "\\update.zip";
                string updater = update_folder + "\\Updater360.exe";
                if (!Directory.Exists(update_folder))
                {
                    Directory.CreateDirectory(update_folder);
                    Log("Creating Directory " + update_folder);
                }
                Log("Decompressing " + update_zip);
                using (FileStream zipStream = File.OpenRead(update_zip))
                using (ZipArchive archive = new ZipArchive(zipStream))
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Folder entries have no name and no content: their folders are made below.
                    if (entry.Name == "")
                    {
                        continue;
                    }
                    string destination = update_folder + Path.DirectorySeparatorChar + entry.FullName;
                    if (!IsInsideFolder(update_folder, destination))
                    {
                        Log("Skipping archive entry outside of update folder : " + entry.FullName);
                        continue;
                    }
                    string destinationdir = Path.GetDirectoryName(destination);
                    Log("Found file in archive : " + destination);
                    if (!Directory.Exists(destinationdir))
                    {
                        Directory.CreateDirectory(destinationdir);
                    }
                    // File.Create overwrites a file left there by an earlier update.
                    using (FileStream outfile = File.Create(destination))
                    using (Stream instream = entry.Open())
                    {
                        instream.CopyTo(outfile);
                    }
                }
                if (File.Exists(updater))
                {
                    Process updaterProcess = new Process();
                    updaterProcess.StartInfo.FileName = updater;
                    // If starting the updater throws Win32Exception, it is retried once with the
                    // "runas" verb on Windows major version 6 or later; a second failure is not
                    // caught.
                    try
                    {
                        updaterProcess.Start();
                    }
                    catch (Win32Exception)
                    {
                        if (Environment.OSVersion.Version.Major >= 6)
                        {
                            updaterProcess.StartInfo.Verb = "runas";
                        }
                        updaterProcess.Start();
                    }
                }
                else
                {
                    Program.ShowError("Impossible d'installer la mise à jour !");
                }
                // The archive is deleted even when the updater was not found. cancel is set before
                // the window closes and the application exits on the UI thread.
                File.Delete(update_zip);
                cancel = true;
                Invoke((MethodInvoker)delegate
                {
                    Close();
                    Application.Exit();
                });
            }
            else
            {
                // Normal end of a content update: only this window closes.
                Invoke((MethodInvoker)delegate
                {
                    Close();
                });
            }
        }

        /// <summary>
        /// Runs on the worker thread. It first checks for a loader update, then loads content lists
        /// if no update was chosen. Next it reduces the queue to the needed files, checks the
        /// folder and disk space, ensures ADB is present, and finally calls CheckDownloads.
        /// </summary>
        private void UpdateWorker(object sender, DoWorkEventArgs e)
        {
            SetProgress(-1);
            string loader_url = "";
            // Modes other than "logistic" and "client" leave the URL empty and skip the loader
            // check.
            if (Config.global_mode == "logistic")
            {
                loader_url = Config.loader_url_logistic;
            }
            else if (Config.global_mode == "client")
            {
                loader_url = Config.loader_url_client;
            }
            if (loader_url != "")
            {
                Log("Searching Loader Update at " + loader_url);
                // The URL is formatted with a build number. The reply is read as an array whose
                // first element is joined to loader_url_base to form the archive URL.
                JArray loaderjson = (JArray)Program.LoadJSON(string.Format(loader_url, force_update ? 1 : Config.loader_build), "", null, true);
                Log(loaderjson.ToString());
                if (force_update)
                {
                    updating = true;
                    string path = Application.StartupPath + "\\update.zip";
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    downloadQueue.Add(new M360Download(this, path, Config.loader_url_base + (string)loaderjson.First, (string)loaderjson.First, 0L));
                    // Waits until the download knows its size, so totalBytes is set before the
                    // disk-space check.
                    while (!downloadQueue[0].HasFileSize())
                    {
                        Thread.Sleep(50);
                    }
                    totalBytes = downloadQueue[0].filesize;
                }
                else
                {
                    // An empty array means no loader update is offered, and the content update
                    // runs.
                    if (!Config.GetSkipAppUpdate() && loaderjson.Count > 0)
                    {
                        // Asked on the window's thread, as Program.ShowError does: Mono's WinForms
                        // hangs or crashes on a box made by this worker thread.
                        DialogResult dialogResult = (DialogResult)Invoke((Func<DialogResult>)(() => MessageBox.Show(
                            "Une mise à jour du Loader est disponible.\nSouhaitez-vous la télécharger maintenant ?", "Mise à jour automatique", 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question)));
                        if (dialogResult == DialogResult.Yes)
                        {
                            updating = true;
                            string updateZip = Application.StartupPath + "\\update.zip";
                            // Without write access to the startup folder, the loader is relaunched
                            // with -f and an elevation request, and this instance exits.
                            if (!Program.hasWriteAccessToFolder(Application.StartupPath))
                            {
                                Process loaderProcess = new Process();
                                loaderProcess.StartInfo.FileName = "Loader360.exe";
                                loaderProcess.StartInfo.Arguments = "-f";
                                if (Environment.OSVersion.Version.Major >= 6)
                                {
                                    loaderProcess.StartInfo.Verb = "runas";
                                }
                                loaderProcess.Start();
                                cancel = true;
                                Invoke((MethodInvoker)delegate
                                {
                                    Close();
                                    Application.Exit();
                                });
                                return;
                            }
                            else
                            {
                                if (File.Exists(updateZip))
                                {
                                    File.Delete(updateZip);
                                }
                                M360Download download = new M360Download(this, updateZip, Config.loader_url_base + (string)loaderjson.First, (string)loaderjson.First, 0L);
                                downloadQueue.Add(download);
                                while (!download.HasFileSize())
                                {
                                    Thread.Sleep(50);
                                    Log("Download not ready (" + download.remote_filename + "), waiting...");
                                }
                                totalBytes = downloadQueue[0].filesize;
                            }
                        }
                    }
                }
            }
            // Content mode: counters and existingFiles are reset before the loading threads start,
            // because they write to them.
            if (!updating)
            {
                Log("Starting searching for content update");
                itemsDone = 0;
                itemsTotal = 0;
                threadsRequestsDone = 0;
                existingFiles = new List<string>();
                // The loading threads run at once and fill existingFiles and downloadQueue, each
                // addition under the list's lock.
                Thread threadPackages = new Thread(LoadPackages);
                // threadPackages is always created, but it is started and tracked only when APK
                // updates are not skipped.
                if (!Config.GetSkipContentUpdate())
                {
                    Thread threadGroups = new Thread(LoadGroups);
                    Thread threadQuizzes = new Thread(LoadQuizzes);
                    Thread threadVideos = new Thread(LoadVideos);
                    loadingThreads.Add(threadGroups);
                    loadingThreads.Add(threadQuizzes);
                    loadingThreads.Add(threadVideos);
                    threadGroups.Start();
                    threadQuizzes.Start();
                    threadVideos.Start();
                }
                if (!Config.GetSkipAPKUpdate())
                {
                    loadingThreads.Add(threadPackages);
                    threadPackages.Start();
                }
                bool threadsAlive;
                do
                {
                    // Cancelling ends the worker here without calling CheckDownloads, so this
                    // method does not close the window.
                    if (updateWorkerHandler.CancellationPending)
                    {
                        return;
                    }
                    if (threadsRequestsDone == loadingThreads.Count)
                    {
                        // For example, with every thread reported, 40 items in total and 10 done,
                        // this gives 25.
                        float progress = 100f * itemsDone / itemsTotal;
                        SetProgress((int)progress);
                    }
                    Thread.Sleep(100);
                    // The loop ends once every tracked thread has finished.
                    threadsAlive = false;
                    foreach (Thread thread in loadingThreads)
                    {
                        if (thread.IsAlive)
                        {
                            threadsAlive = true;
                        }
                    }
                } while (threadsAlive);
            }
            // Set on the UI thread because this method runs on the worker thread.
            progressBar1.Invoke((MethodInvoker)delegate
            {
                progressBar1.Maximum = 100;
            });
            if (!updating)
            {
                // The old list holds every file the service lists. The new list receives only
                // those that must actually be downloaded.
                List<M360Download> prev_downloadQueue = downloadQueue;
                downloadQueue = new List<M360Download>();
                pictures = new List<string>();
                if (prev_downloadQueue != null && prev_downloadQueue.Count > 0)
                {
                    try
                    {
                        Log("There is " + existingFiles.Count + " existing files.");
                        foreach (M360Download download in prev_downloadQueue)
                        {
                            // Queued local names are matched against the scan by exact string.
                            // Each match is removed, so what remains is on disk but no longer
                            // listed.
                            string filename = download.get_local_filename();
                            if (download != null && existingFiles.Contains(filename))
                            {
                                Log("[EXISTING]" + filename);
                                existingFiles.Remove(filename);
                            } else
                            {
                                Log("[NEW]" + filename);
                            }
                        }
                        Log("There is " + existingFiles.Count + " file(s) to delete.");
                        foreach (string filename in existingFiles)
                        {
                            Log("Should remove " + filename);
                            // Unused files are deleted only when configured; otherwise they are
                            // just logged.
                            if (Config.GetDeleteUnusedFiles())
                            {
                                File.Delete(filename);
                            }
                        }
                        foreach (M360Download download in prev_downloadQueue)
                        {
                            // Blocks until each download has fetched its size, since the
                            // comparison below needs it.
                            while (!download.HasFileSize())
                            {
                                Thread.Sleep(50);
                                Log("Download not ready, waiting...");
                            }
                            string filename = download.get_local_filename();
                            // A download is kept only when its size is known and above zero and
                            // the file is missing or of another length. For example, a remote
                            // 1,048,576 bytes against a local 1,000,000 is fetched again.
                            if (download.filesize > 0 && (!File.Exists(filename) || new FileInfo(filename).Length != download.filesize))
                            {
                                bool available = false;
                                // Entries pointing at the same local file are kept once, so
                                // totalBytes counts that file once.
                                foreach (M360Download item in downloadQueue)
                                {
                                    if (item.local_filename == download.local_filename)
                                    {
                                        available = true;
                                    }
                                }
                                if (!available)
                                {
                                    downloadQueue.Add(download);
                                    totalBytes += download.filesize;
                                    // A stale .astc is removed so the re-downloaded picture is
                                    // converted again.
                                    if (File.Exists(download.local_filename + ".astc"))
                                    {
                                        File.Delete(download.local_filename + ".astc");
                                    }
                                }
                            }
                            // Every listed picture is offered for conversion, new or not;
                            // AddPictureToConvert skips those that already have a .astc.
                            if (filename.ToLower().EndsWith(".jpg") || filename.ToLower().EndsWith(".png"))
                            {
                                Log("Adding Picture File " + filename);
                                AddPictureToConvert(filename);
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }
            // Repeats until the local folder exists and has room for totalBytes. On failure it
            // shows the move dialog, and Config.GetLocalFolder is read again on each pass.
            bool disk_ok = true;
            bool show_move_dialog = false;
            bool ready_to_start = false;
            do
            {
                if (show_move_dialog)
                {
                    Invoke((MethodInvoker)delegate
                    {
                        // The dialog runs on the UI thread. Cancelling it sets cancel and closes
                        // the window, and the worker then returns.
                        show_move_dialog = false;
                        MoveLocalFileForm moveLocalFileForm = new MoveLocalFileForm();
                        moveLocalFileForm.ShowDialog(this);
                        if (moveLocalFileForm.cancel)
                        {
                            cancel = true;
                            Close();
                        }
                    });
                    if (cancel)
                    {
                        return;
                    }
                    continue;
                }
                Console.WriteLine("Accessing folder at : " + Config.GetLocalFolder(true));
                if (!Directory.Exists(Config.GetLocalFolder(true)))
                {
                    // The question is asked only on the first missing-folder pass. A Yes loops
                    // back and creates the folders; a No opens the move dialog.
                    if (disk_ok)
                    {
                        disk_ok = false;
                        DialogResult dialogResult = (DialogResult)Invoke((Func<DialogResult>)(() => MessageBox.Show("Ce programme a besoin de télécharger " + Program.human_size(totalBytes) + " dans\n" + Config.GetLocalFolder(true) + "\nVoulez-vous continuer ?", "Téléchargement de Horizon Pro", MessageBoxButtons.YesNo, MessageBoxIcon.Question)));
                        if (dialogResult == DialogResult.Yes)
                        {
                            continue;
                        }
                        show_move_dialog = true;
                        continue;
                    }
                    try
                    {
                        Directory.CreateDirectory(Config.GetLocalFolder(true));
                        Log("Creating Directory " + Config.GetLocalFolder(true));
                        if (!Directory.Exists(Config.GetLocalFolder(true) + Config.folder_videos))
                        {
                            Directory.CreateDirectory(Config.GetLocalFolder(true) + Config.folder_videos);
                            Log("Creating Directory " + Config.GetLocalFolder(true) + Config.folder_videos);
                        }
                        if (!Directory.Exists(Config.GetLocalFolder(true) + Config.folder_quizzes))
                        {
                            Directory.CreateDirectory(Config.GetLocalFolder(true) + Config.folder_quizzes);
                            Log("Creating Directory " + Config.GetLocalFolder(true) + Config.folder_quizzes);
                        }
                        if (!Directory.Exists(Config.GetLocalFolder(true) + Config.folder_groups))
                        {
                            Directory.CreateDirectory(Config.GetLocalFolder(true) + Config.folder_groups);
                            Log("Creating Directory " + Config.GetLocalFolder(true) + Config.folder_groups);
                        }
                        if (!Directory.Exists(Config.GetLocalFolder(true) + Config.folder_packages))
                        {
                            Directory.CreateDirectory(Config.GetLocalFolder(true) + Config.folder_packages);
                            Log("Creating Directory " + Config.GetLocalFolder(true) + Config.folder_packages);
                        }
                    }
                    catch
                    {
                        Program.ShowError("Impossible d'accéder au dosser des données locales.");
                        show_move_dialog = true;
                        continue;
                    }
                }
                // Cleared after any pass that reaches this point, so a later missing folder is
                // created without asking again.
                disk_ok = false;
                long free_space = Program.getTotalFreeSpace(Config.GetLocalFolder(true));
                Console.WriteLine("Should download " + totalBytes + " bytes.");
                // With too little space, the move dialog is shown on the next pass and the check
                // is repeated.
                if (free_space < totalBytes)
                {
                    Program.ShowError("Espace disque insuffisant !");
                    show_move_dialog = true;
                }
                else
                {
                    ready_to_start = true;
                }
            } while (!ready_to_start);
            string adb = Config.GetADBPath();
            // A missing file or a path not named adb.exe triggers a download. The POST reply's
            // data field is used as the URL of an archive, which is unpacked into the local
            // folder.
            if (!File.Exists(adb) || Path.GetFileName(adb).ToLower() != "adb.exe")
            {
                statusLabel.Invoke((MethodInvoker)delegate
                {
                    statusLabel.Text = "Téléchargement de ADB";
                });
                Task<string> response = Program.sendPostRequestAsync(Config.api_ninox, new Dictionary<string, string>
                {
                    { "adb", "1" }
                });
                response.Wait();
                dynamic data = JsonConvert.DeserializeObject(response.Result);
                Task<Stream> stream = Program.FileStreamAsync((string)data.data);
                stream.Wait();
                statusLabel.Invoke((MethodInvoker)delegate
                {
                    statusLabel.Text = "Installation de ADB";
                });
                try
                {
                    using (ZipArchive zip = new ZipArchive(stream.Result))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.Name != "")
                        {
                            // Forward slashes in entry names are turned into backslashes before
                            // the path is checked to be inside the local folder.
                            string destination = (Config.GetLocalFolder(true) + entry.FullName).Replace("/", "\\");
                            if (!IsInsideFolder(Config.GetLocalFolder(true), destination))
                            {
                                Log("Skipping archive entry outside of local folder : " + entry.FullName);
                                continue;
                            }
                            string destinationdir = Path.GetDirectoryName(destination);
                            // The extracted adb.exe becomes the configured ADB path and is used
                            // for the recheck below.
                            if (destination.EndsWith("adb.exe"))
                            {
                                Config.SetADBPath(destination, false);
                                adb = destination;
                            }
                            if (!Directory.Exists(destinationdir))
                            {
                                Directory.CreateDirectory(destinationdir);
                            }
                            using (FileStream outfile = File.Create(destination))
                            using (Stream instream = entry.Open())
                            {
                                instream.CopyTo(outfile);
                            }
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                    Program.ShowError("Une erreur est survenue lors de l'installation d'ADB.");
                }
            }
            // If ADB is still not found, the user is asked for its path. The worker goes on after
            // that dialog closes, whatever it returns.
            if (!File.Exists(adb) || Path.GetFileName(adb).ToLower() != "adb.exe")
            {
                Invoke((MethodInvoker)delegate
                {
                    Program.ShowError("Impossible de trouver adb.exe");
                    ADBPathForm adbPathForm = new ADBPathForm();
                    adbPathForm.ShowDialog(this);
                });
            }
            Log("ADB found");
            // The title changes only when downloads remain. CheckDownloads is called either way,
            // because it also converts pictures and closes the window.
            if (downloadQueue.Count > 0)
            {
                SetProgress(0);
                Invoke((MethodInvoker)delegate
                {
                    titleLabel.Text = "Téléchargement...";
                    statusLabel.Text = "";
                });
            }
            CheckDownloads();
        }
    }
}
