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
				if (m360Device.adbManager == null) return;
				var packageData = Config.GetPackage(m360Device.type, m360Device.isKioskMode);
				try {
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

				Dictionary<string, string> h = new Dictionary<string, string>();

				if(groups != null && groups.groups != null)
					foreach(var group in groups.groups) {
						h.Add("g" + group.id, group.lastUpdated.ToString());
					}

				if(quizzes != null && quizzes.quizzes != null)
					foreach(var quiz in quizzes.quizzes) {
						h.Add("q" + quiz.id, quiz.lastUpdated.ToString());
					}

				if(videos != null && videos.videos != null)
					foreach(var video in videos.videos) {
						h.Add("v" + video.id, video.lastUpdated.ToString());
					}

				h = (from x in h
					 orderby x.Key ascending
					 select x).ToDictionary(x => x.Key, x => x.Value);

				SHA1 sha = new SHA1Managed();
				var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(h.Values.Aggregate(new StringBuilder(), (a, b) => a.Append(b)).ToString()));
				var sb = String.Concat(bytes.Select(b => b.ToString("x2")));
				Log("Calculated hash : " + sb);
				m360Device.contentHash = sb;
				// Only a hash read from the headset that matches sets it back to true.
				m360Device.upToDate = false;

				try {
					using(var client = new SyncService(new AdbSocket(new IPEndPoint(IPAddress.Loopback, 5037)), m360Device.adbDevice)) {
						var m = new MemoryStream();
						var t = new StreamReader(m);
						try {
							client.Pull(Config.remote_folder + "/" + Config.device_content_hash_file, m, null, CancellationToken.None);
						} catch(AdbException) {
							return;
						}

						m.Seek(0, SeekOrigin.Begin);
						m.Seek(0, SeekOrigin.Begin);
						BinaryFormatter formatter = new BinaryFormatter {
							Binder = new MyBinder()
						};
						MTContentHash mTContentHash;
						try {
							mTContentHash = (MTContentHash)formatter.UnsafeDeserialize(t.BaseStream, null);
						} catch(SerializationException ex) {
							throw new SerializationException(ex.ToString() + "\n" + ex.Source);
						}
						Log("Read hash : " + mTContentHash.hash);
						if(sb == mTContentHash.hash) {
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
