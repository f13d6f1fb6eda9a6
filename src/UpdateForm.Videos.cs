/*
 * Fetches the video catalog, records the files already stored under the local videos folder, and
 * queues downloads for each video's thumbnail, subtitles and media files. Each video either gets
 * its cloud-listed files plus one typed MP4 per format needed by the preload device types, or,
 * when it has no video_files list, a single video.mp4. Before typed formats are queued, an old
 * single-file video.mp4 is renamed or deleted after matching it by byte size. The itemsTotal and
 * itemsDone counters track progress, and the loop stops early on cancellation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Newtonsoft.Json;
using SharpAdbClient;

namespace Assembly_CSharp {
    public partial class UpdateForm : Form
    {
        private void LoadVideos()
        {
			Log("Searching videos");

			dynamic videos = Program.GetVideos();

            if( videos != null )
			{
                // itemsTotal counts every video, including those with id 0 or less, because
                // itemsDone is also bumped for each of them at the end of the loop.
                itemsTotal += videos.Count;
                threadsRequestsDone++;

                if ( Directory.Exists( Config.GetLocalFolder(true) + Config.folder_videos ) ) {
                    // Full paths of all files already present, searched recursively; the lock
                    // guards the list that is shared with other code in this class.
                    lock (existingFiles) existingFiles.AddRange( Directory.GetFiles( Config.GetLocalFolder(true) + Config.folder_videos, "*", SearchOption.AllDirectories ).ToList());
                }
                
                foreach( dynamic video in videos )
                {
                    if ( (int)video.id > 0 )
                    {
                        // The base folder is relative and starts with a separator. Queued
                        // downloads get this relative path, while the legacy checks below prefix
                        // the local folder themselves.
                        string videoBaseFolder = Path.DirectorySeparatorChar + Config.folder_videos + Path.DirectorySeparatorChar + video.id;
                        string videoPath = videoBaseFolder + Path.DirectorySeparatorChar + "video.mp4";
                        string thumbPath = videoBaseFolder + Path.DirectorySeparatorChar + "thumb.jpg";

                        MTVideoDescriptor jsonVideo = new MTVideoDescriptor();
                        jsonVideo.LoadJson(video);

                        //Thumbnail.
                        lock (downloadQueue) downloadQueue.Add(new M360Download(this, thumbPath, (string)video.links.thumbnail, (string)video.name, 0));

                        //Subtitles
                        if (video.links.subtitles != null) {
                            foreach (dynamic sub in video.links.subtitles)
                            {
                                // Each subtitle entry is read as a name/value pair, so a name "en"
                                // gives sub_en.srt, downloaded from its value.
                                string subLocalName = videoBaseFolder + Path.DirectorySeparatorChar + "sub_" + sub.Name + ".srt";
                                lock (downloadQueue) downloadQueue.Add(new M360Download(this, subLocalName, (string)sub.Value, (string)video.name, 0));
                            }
                        }

                        //Video files.
                        if (video.files != null) {
                            foreach (dynamic file in video.files) {
                                lock (downloadQueue) downloadQueue.Add(new M360Download(this, videoBaseFolder + Path.DirectorySeparatorChar + file.local_name, (string)file.url, ""));
                            }
                        }

                        //Check legacy format
						if( video.video_files != null) {
							string videoLegacyName = Config.GetLocalFolder(true) + videoBaseFolder.Replace("\\", "/") + "/video.mp4";

							//Do we have a legacy format
							if( File.Exists( videoLegacyName ) ) {
								Log("Legacy video file found! " + videoLegacyName);
								bool found = false;

								//Yes, let's see if we have a format file that corresponds with it.
								foreach ( dynamic format in video.video_files ) {

									// Matching is by byte size alone: a 1000-byte video.mp4 and an
									// entry with fileSize 1000 and type X map to X.mp4. Only the
									// first match is used.
									if ( (long)format.fileSize == new FileInfo(videoLegacyName).Length ) {
										Log("Found corresponding format! " + (string)format.Name);
										//Found it. Does it's final name exist?
										string finalName = Config.GetLocalFolder(true) + videoBaseFolder.Replace("\\", "/") + "/" + (string)format.type + ".mp4";

										if( File.Exists( finalName ) ) {
											//Yes, it exists.
										} else {
											//No, rename it right away.
											File.Move(videoLegacyName, finalName);
											found = true;
										}
										break;
									}
								}

								// found stays false both when no size matches and when the typed
								// file already exists, so the legacy file is deleted in either
								// case.
								if(!found) {
									//Not found? delete this format version so it gets redownloaded.
									File.Delete(videoLegacyName);	
								}
							}
							//Legacy handling ends here.

							//Clasify video formats by device.
							Dictionary<string,string> urlsByFormat = new Dictionary<string,string>();
							foreach( string deviceType in Config.PreloadDeviceTypes ) {
                                Console.WriteLine( "Searching videofile for " + deviceType);
								bool found = false;
								// Formats are tried in Config.VideoFormats enumeration order, and
								// the first one that the cloud lists and that supports the device
								// is picked for that device.
								foreach( VideoFormat format in Config.VideoFormats.Values ) {
									if(found) {
										break; //If we found a valid format for this device, end loop.
									}

									foreach (dynamic formatFromCloud in video.video_files) {
										if( format.Name == (string)formatFromCloud.type && format.Devices.Contains(deviceType) ) {
											// Several devices served by the same format share one
											// entry, so that format is queued only once.
											if( !urlsByFormat.ContainsKey( format.Name ) ) {
												Console.WriteLine("We need format " +format.Name + " for device " + deviceType );
                                                urlsByFormat.Add( format.Name, (string)formatFromCloud.link );
											}

                                            found = true;
											break;
										}
									}
								}

							}

                            //Now we know which formats we need for each device.
                            foreach (string formatName in urlsByFormat.Keys)
                            {
                                string formatFileName = formatName + ".mp4";
                                lock (downloadQueue) downloadQueue.Add(new M360Download(this, videoBaseFolder + Path.DirectorySeparatorChar + formatFileName, urlsByFormat[formatName], "", 0));
                            }

                        } else {
                            // Without a format list, the single file keeps the video.mp4 name and
                            // passes the reported fileSize where the thumbnail and subtitle
                            // downloads pass 0.
                            lock (downloadQueue) downloadQueue.Add(new M360Download(this, videoPath, (string)video.links.video, (string)video.name, (long)video.fileSize));
                        }

                        // Breaking here skips itemsDone for the current video, so after
                        // cancellation itemsDone stays below itemsTotal.
                        if( cancel || updateWorkerHandler.CancellationPending) {
                            break;
                        }
                    }

					// Also counted for ids of 0 or less, which queue nothing.
					itemsDone++;
				}
			}
		}

	}
}
