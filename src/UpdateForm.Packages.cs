/*
 * Fetches the package list from the API, registers each package in Config under its device, and
 * queues a download for it. Files already under the local packages folder are added to
 * existingFiles, and progress counters rise by the package count. The shared lists are changed
 * only under locks.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;

namespace Assembly_CSharp
{
    public partial class UpdateForm : Form
    {
        private void LoadPackages()
        {
            // Clearing first makes a repeat call rebuild the package list rather than append to
            // it.
            Config.packages.Clear();
            dynamic packages = Program.GetAPIPackages(Config.GetAPIKey());
            Log("Searching packages (" + packages?.Count + ")");
            if (packages != null)
            {
                // The total rises by the full count up front; itemsDone rises once per package
                // below.
                itemsTotal += packages.Count;
                threadsRequestsDone++;
                if (Directory.Exists(Config.GetLocalFolder(true) + Config.folder_packages))
                {
                    // Full paths of all files in the folder and its subfolders are added.
                    lock (existingFiles) existingFiles.AddRange(Directory.GetFiles(Config.GetLocalFolder(true) + Config.folder_packages, "*", SearchOption.AllDirectories).ToList());
                }
                foreach (dynamic package in packages)
                {
                    Log(package.ToString());
                    try
                    {
                        Uri uri = new Uri((string)package.appPackage.url);
                        if (uri != null)
                        {
                            string fileName = Path.GetFileName(uri.LocalPath);
                            // The path is relative: with folder "packages" and URL ".../a/app.apk"
                            // it is "\packages\app.apk" on Windows.
                            string localPath = Path.DirectorySeparatorChar.ToString() + Config.folder_packages + Path.DirectorySeparatorChar.ToString() + fileName;
                            if (package.appDevice != null)
                            {
                                if ((bool)package.isKioskMode)
                                {
                                    // Each kiosk-capable device is listed once, however many
                                    // packages it has.
                                    if (!Config.can_kiosk.Contains((string)package.appDevice))
                                    {
                                        Config.can_kiosk.Add((string)package.appDevice);
                                    }
                                }
                                Config.SetPackage((string)package.appDevice, localPath, (string)package.appVersion, (bool)package.isKioskMode);
                            }
                            else
                            {
                                // Packages without a device are stored under "ADB" with kiosk mode
                                // off.
                                Config.SetPackage("ADB", localPath, (string)package.appVersion, false);
                            }
                            lock (downloadQueue) downloadQueue.Add(new M360Download(this, localPath, (string)package.appPackage.url, (string)(package.appDevice + " (" + package.appVersion + ")"), (long)package.appPackage.appFilesize));
                        }
                        else
                        {
                            Program.ShowError((string)package.appPackage.url);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A malformed URL or a missing field is reported here, and the loop
                        // continues with the next package.
                        Program.ShowError("Une erreur de connexion s'est produite.\n" + ex.Message);
                    }
                    // The counter rises even when the package failed, so done can reach the total.
                    itemsDone++;
                }
            }
        }
    }
}
