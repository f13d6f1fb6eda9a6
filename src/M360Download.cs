using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;


namespace Assembly_CSharp
{
	public class M360Download
	{
		public UpdateForm parent;
		public string local_filename;
		public string remote_filename;
		public string display_name;
		public long filesize;
		public long downloaded;
		public WebClient webClient;

		public bool ready;
		public bool busy;
		public object busylock;
		
		private Thread getFileSizeThread;
		
		public M360Download(UpdateForm parent, string local_filename, string remote_filename, string display_name, long filesize = 0)
		{
			this.parent = parent;
			this.local_filename = local_filename;
			this.remote_filename = remote_filename;
			this.display_name = display_name;
			// A positive size is trusted as given; otherwise the size is fetched on a background
			// thread when a remote name exists.
			if(filesize > 0)
			{
				this.filesize = filesize;
			}
			else if(remote_filename != null)
			{
				this.getFileSizeThread = new Thread(GetFileSize);
				this.getFileSizeThread.Start();
			}
			else
			{
				this.filesize = 0;
			}
			
			this.downloaded = 0;
			this.ready = true;
			this.busy = false;
			this.busylock = new object();

			Program.Log("Preparing download : "+this.get_local_filename()+" from "+this.remote_filename);
		}
		
		public string get_local_filename()
		{
			string result = local_filename;
			// A leading directory separator marks a path relative to the local folder, so the
			// separator is stripped and the folder prepended. Paths in the program's own folder
			// (the loader update) are absolute, as they also start with a separator on Unix.
			if(local_filename.StartsWith(Path.DirectorySeparatorChar.ToString()) && !local_filename.StartsWith(Application.StartupPath))
			{
				result = Config.GetLocalFolder(true) + local_filename.Substring(1);
			}
			
			return result;
		}
		
		public void Start()
		{
			lock(busylock)
			{
				// ready is cleared under the lock, so a second Start call never launches another
				// download.
				if(ready)
				{
					ready = false;
					busy = true;
					Program.Log("Starting download : "+get_local_filename()+" from "+remote_filename);
					
					string dir = Path.GetDirectoryName(get_local_filename());
					if(!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
						Program.Log("Creating Directory "+dir);
					}
					
					webClient = new WebClient();
					webClient.DownloadFileCompleted += this.Completed;
					webClient.DownloadProgressChanged += this.ProgressChanged;
					// Downloads to a ".part" file so a partial transfer never sits under the final
					// name.
					webClient.DownloadFileAsync(
						new Uri(remote_filename), 
						get_local_filename()+".part"
					);
				}
			}
		}
		
		public bool HasFileSize()
		{
			if(filesize > 0)
			{
				return true;
			}
			// Reports true once the size thread has finished even if it found no size, so callers
			// must still cope with zero.
			return getFileSizeThread == null || !getFileSizeThread.IsAlive;
		}
		
		private void GetFileSize()
		{
			filesize = Program.GetFileSize(new Uri(remote_filename));
		}
		
        public void Completed(object sender, AsyncCompletedEventArgs e)
        {
        	// Runs after cancel or error too: only a finished transfer's ".part" is moved into
        	// place, so a good file is never replaced by a partial one.
        	if(e.Error == null && !e.Cancelled && File.Exists(get_local_filename()+".part"))
        	{
        		// rename file with extension .part to it's real filename
        		if(File.Exists(get_local_filename()))
        		{
        			File.Delete(get_local_filename());
        		}
	        	File.Move(get_local_filename()+".part",get_local_filename());
        	}
        	
        	lock(busylock)
			{
        		busy = false;
	        	if (e.Error != null && !e.Cancelled)
	            {
	            	Program.Log("Error while starting download "+remote_filename+" : "+e.Error.Message);
	            	Program.ShowError(e.Error.Message);
	            }
        		
        		// Adds the last progress-based estimate, not an exact byte count, to the parent's
        		// total.
        		parent.downloadedBytes += downloaded;
        	}
        }
        
        public void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Estimates bytes from the percentage, e.g. filesize 2000 at 35% gives 700; stays 0
			// while filesize is unknown.
			downloaded = (long)((float)filesize * e.ProgressPercentage / 100.0f);
			parent.UpdateDownload();
		}
		
		public void Cancel()
		{
			if(webClient != null && webClient.IsBusy)
			{
				webClient.CancelAsync();
			}
		}
	}
}
