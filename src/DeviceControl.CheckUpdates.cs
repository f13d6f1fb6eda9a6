/*
 * Decides whether a connected headset's app and content match this machine's configuration by
 * setting m360Device.upToDate. It first compares the installed app version with the configured
 * package version. If that check passes, it hashes the last-updated stamps of the loaded groups,
 * quizzes and videos. It then compares that hash with a hash object pulled over adb from the
 * headset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SharpAdbClient;
using SharpAdbClient.Exceptions;

namespace Assembly_CSharp {
	public partial class DeviceControl : UserControl {

		public void CheckUpdates() {
			try {
				// Without an adb manager, the check ends here and leaves upToDate and contentHash
				// unchanged.
				if (m360Device.adbManager == null) return;
				var packageData = Config.GetPackage(m360Device.type, m360Device.isKioskMode);
				try {
					// A null package skips the version check. Only an installed version lower than
					// the package version stops the check here.
					if(packageData != null) if(new VersionNumber(m360Device.app_version, '.') < new VersionNumber(packageData.Item2, '.')) {
						m360Device.upToDate = false;
						return;
					}
				} catch(Exception ex) {
					Program.ShowExceptionError(ex);
					m360Device.upToDate = false;
					return;
				}
				LoadContents();
				var groups = loaded_groups;
				var quizzes = loaded_quizzes;
				var videos = loaded_videos;

				// Keys prefix each id with g, q or v, so a group and a quiz that share an id don't
				// collide. A repeated id within one kind makes Add throw, which the outer catch
				// reports.
				Dictionary<string, string> lastUpdates = new Dictionary<string, string>();

				if(groups != null && groups.groups != null)
					foreach(var group in groups.groups) {
						lastUpdates.Add("g" + group.id, group.lastUpdated.ToString());
					}

				if(quizzes != null && quizzes.quizzes != null)
					foreach(var quiz in quizzes.quizzes) {
						lastUpdates.Add("q" + quiz.id, quiz.lastUpdated.ToString());
					}

				if(videos != null && videos.videos != null)
					foreach(var video in videos.videos) {
						lastUpdates.Add("v" + video.id, video.lastUpdated.ToString());
					}

				// Sorting by key fixes the order of the concatenated values, so load order can't
				// change the hash.
				lastUpdates = (from x in lastUpdates
					 orderby x.Key ascending
					 select x).ToDictionary(x => x.Key, x => x.Value);

				SHA1 sha = new SHA1Managed();
				// Values are joined with no separator. The digest is written as lowercase hex, 40
				// characters for SHA-1.
				var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(lastUpdates.Values.Aggregate(new StringBuilder(), (a, b) => a.Append(b)).ToString()));
				var hash = String.Concat(bytes.Select(b => b.ToString("x2")));
				Log("Calculated hash : " + hash);
				m360Device.contentHash = hash;
				// Only a hash read from the headset that matches sets it back to true.
				m360Device.upToDate = false;

				try {
					using(var client = new SyncService(new AdbSocket(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort)), m360Device.adbDevice)) {
						var stream = new MemoryStream();
						try {
							// If the pull fails, upToDate stays false.
							client.Pull(Config.remote_folder + "/" + Config.device_content_hash_file, stream, null, CancellationToken.None);
						} catch(AdbException) {
							return;
						}

						stream.Seek(0, SeekOrigin.Begin);
						BinaryFormatter formatter = new BinaryFormatter {
							Binder = new MyBinder()
						};
						MTContentHash storedHash;
						try {
							storedHash = (MTContentHash)formatter.UnsafeDeserialize(stream, null);
						} catch(SerializationException ex) {
							// This exception escapes the inner catches and is shown by the outer
							// handler.
							throw new SerializationException(ex.ToString() + "\n" + ex.Source);
						}
						Log("Read hash : " + storedHash.hash);
						if(hash == storedHash.hash) {
							m360Device.upToDate = true;
						}
					}
				} catch(ArgumentOutOfRangeException ex) {
					Log("something went wrong.");
					Log(ex.Message);
					Program.ShowExceptionError(ex);
					return;
				} catch(AdbException ex) {
					Log("something went wrong.");
					Log(ex.Message);
					Program.ShowExceptionError(ex);
					return;
				}
			} catch(Exception ex) {
				Program.ShowExceptionError(ex);
			}

		}
	}
}
