/*
 * Queues downloads for the groups returned by Program.GetGroups, after recording the files already
 * in the local groups folder for later comparison. Each group with a non-negative id adds its
 * thumbnail, optional background and listed files to the shared downloadQueue under its own id
 * folder, while itemsTotal and itemsDone track progress.
 */
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Security.Cryptography;
using static System.Net.Mime.MediaTypeNames;
using System.Reflection.Emit;
using System.Collections.Concurrent;

namespace Assembly_CSharp
{
    public partial class UpdateForm : Form
    {
		private void LoadGroups()
		{
			Log("Searching groups");

			dynamic groups = Program.GetGroups();
			// A null result counts nothing, queues nothing and leaves threadsRequestsDone
			// unchanged.
			if (groups != null)
			{
				itemsTotal += groups.Count;
				threadsRequestsDone++;

				if (Directory.Exists(Config.GetLocalFolder(true) + Config.folder_groups))
				{
					// Save existing files for comparision later
					lock (existingFiles) existingFiles.AddRange(Directory.GetFiles(Config.GetLocalFolder(true) + Config.folder_groups, "*", SearchOption.AllDirectories).ToList());
				}

				foreach (dynamic group in groups)
				{
					// Negative ids queue nothing but still increment itemsDone below.
					if ((int)group.id >= 0)
					{
						Log("Loading group " + group.id);

						// Thumb and background
						var path = $"{Path.DirectorySeparatorChar}{Config.folder_groups}{Path.DirectorySeparatorChar}";
						string localFolder = path + group.id;
						// Paths are relative to the local groups folder, so group 7 yields
						// separator, folder_groups, separator, 7, separator, thumb.jpg.
						lock (downloadQueue) downloadQueue.Add(new M360Download(this, localFolder + Path.DirectorySeparatorChar + @"thumb.jpg", (string)group.thumbnail.links, "Groupe #" + (string)group.id, 0));
						if (group.background.links != null)
						{
							lock (downloadQueue) downloadQueue.Add(new M360Download(this, localFolder + Path.DirectorySeparatorChar + @"background.jpg", (string)group.background.links, "Groupe #" + (string)group.id, 0));
						}

						if (group.files != null)
						{
							foreach (dynamic file in group.files)
							{
								lock (downloadQueue) downloadQueue.Add(new M360Download(this, localFolder + Path.DirectorySeparatorChar + file.local_name, (string)file.url, ""));
							}
						}

						// Returning here leaves the current group out of itemsDone.
						if (cancel || updateWorkerHandler.CancellationPending)
						{
							return;
						}
					}
					itemsDone++;
				}
			}
		}
    }
}
