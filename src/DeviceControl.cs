/*
 * Shows one headset as a row of read-only fields (serial, model, name, version, battery, storage,
 * status) plus action buttons, and decides which buttons are enabled from the mode and the device
 * state. A constructor fixes the mode and the starting columns. Init then runs LoadDevice on a
 * background thread, which connects over ADB, fills the fields, syncs three event files and ends
 * with a forced RefreshButtons. Every Set* helper hands its change to the UI thread through
 * Invoke. is_busy, shared by LoadDevice, RefreshButtons, Init and Cancel, keeps a refresh from
 * running while a load holds the row.
 */
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Windows.Forms;
using SharpAdbClient;
using SharpAdbClient.DeviceCommands;
using SharpAdbClient.Exceptions;
using Newtonsoft.Json;
using System.Globalization;

namespace Assembly_CSharp
{
	public partial class DeviceControl : UserControl
	{
		/// <summary>
		/// Order-mode row: every action button starts disabled and stays so until the
		/// RefreshButtons at the end of LoadDevice; order is kept only here, the other constructor
		/// sets it to null.
		/// </summary>
		public DeviceControl(DeviceListForm parent, M360Prep order, M360Device device)
		{
			this.InitializeComponent();
			this.parent = parent;
			this.order = order;
			this.m360Device = device;
			this.mode = "order";
			this.linkButton.Enabled = false;
			this.unlinkButton.Enabled = false;
			this.loadButton.Enabled = false;
			this.uninstallButton.Enabled = false;
			this.resetButton.Enabled = false;
			this.updateButton.Enabled = false;
			this.kioskButton.Enabled = false;
			this.unKioskButton.Enabled = false;
			this.SetColumn(3, false);
			this.SetColumn(9, false);
			this.SetColumn(11, false);
			this.SetColumn(14, false);
			this.SetColumn(15, false);
			this.SetColumn(16, false);
		}

		/// <summary>
		/// mode defaults to "admin"; any other value except "admin_return" gets the same column
		/// setup as "admin", and "client" is one such value.
		/// </summary>
		public DeviceControl(DeviceListForm parent, M360Device device, string mode = "admin")
		{
			this.InitializeComponent();
			this.parent = parent;
			this.order = null;
			this.m360Device = device;
			this.mode = mode;
			this.linkButton.Enabled = false;
			this.unlinkButton.Enabled = false;
			this.loadButton.Enabled = false;
			this.uninstallButton.Enabled = false;
			this.resetButton.Enabled = false;
			this.updateButton.Enabled = false;
			this.kioskButton.Enabled = false;
			this.unKioskButton.Enabled = false;
			// "admin_return" switches off columns 8 to 15 and returns early, so the column changes
			// after the if block never apply to it.
			if (mode == "admin_return")
			{
				this.SetColumn(8, false);
				this.SetColumn(9, false);
				this.SetColumn(10, false);
				this.SetColumn(11, false);
				this.SetColumn(12, false);
				this.SetColumn(13, false);
				this.SetColumn(14, false);
				this.SetColumn(15, false);
				this.returnButton.Enabled = false;
				return;
			}
			this.SetColumn(8, false);
			this.SetColumn(9, false);
			this.SetColumn(11, false);
			this.SetColumn(15, false);
			this.SetColumn(16, false);
		}

		public void Init(bool checkSettingApp = false)
		{
			// A running load is aborted before a new one starts, so only one LoadDevice thread
			// fills this row. is_busy is reset because the aborted thread cannot clear it itself,
			// and a stale is_busy would make the new LoadDevice return at once. fastLoad is set
			// after the abort, so the new load gets the flag asked for.
			if (this.loadThread != null && this.loadThread.IsAlive)
			{
				this.Log("Stopping init thread.");
				this.is_busy = false;
				this.loadThread.Abort();
			}
			this.fastLoad = checkSettingApp;
			this.Log("Starting init thread.");
			this.loadThread = new System.Threading.Thread(new ThreadStart(this.LoadDevice));
			this.loadThread.Start();
		}

		private void Log(string message)
		{
			Program.Log(message, "DeviceControl", this.m360Device);
		}

		/// <summary>
		/// Clearing is_busy lets a later LoadDevice or non-forced RefreshButtons run again; the
		/// install thread is aborted and the token source is cancelled, and each step is skipped
		/// when its object is null.
		/// </summary>
		public void Cancel()
		{
			this.Log("Cancel required.");
			this.is_busy = false;
			if (this.installThread != null && this.installThread.IsAlive)
			{
				this.Log("Cancelling install thread.");
				this.installThread.Abort();
			}
			if (this.cancellationTokenSource != null)
			{
				this.Log("Cancelling token.");
				this.cancellationTokenSource.Cancel();
			}
		}

		/// <summary>
		/// Every Set* helper does nothing until the window handle exists, so values sent earlier
		/// are lost; LoadDevice waits for the handle for this reason.
		/// </summary>
		private void SetModel(string model)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					// A null model or one missing from Config.allowed_devices shows "Unknown"; a
					// known key shows its mapped value, not the raw type.
					if (model != null && Config.allowed_devices.ContainsKey(model))
					{
						this.modelBox.Text = Config.allowed_devices[model];
						return;
					}
					this.modelBox.Text = "Unknown";
				});
			}
		}

		private void SetSerial(string serial)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					this.SerialBox.Text = serial;
				});
			}
		}

		private void SetVersion(string version)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					this.versionBox.Text = version;
					// In "admin_return" only the text changes, because columns 8 to 15 stay off in
					// that mode.
					if (this.mode == "admin_return")
					{
						return;
					}
					// Only a plain decimal number counts: "1.4" shows column 11 and hides 10,
					// while null, "" or "1.4.2" show column 10 and hide 11. Signs and thousands
					// separators are rejected by AllowDecimalPoint.
					if (decimal.TryParse(version, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _))
					{
						this.SetColumn(10, false);
						this.SetColumn(11, true);
						return;
					}
					this.SetColumn(10, true);
					this.SetColumn(11, false);
				});
			}
		}

		private void SetName(string name)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					this.nameBox.Text = name;
				});
			}
		}

		public void SetStatus(string status)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					this.statusText.Text = status;
				});
			}
		}

		private void SetProgress(int progress)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					// Any negative value switches the bar to marquee and leaves Value as it was;
					// values above 100 are capped, so 140 shows 100.
					if (progress >= 0)
					{
						this.progressBar1.Style = ProgressBarStyle.Continuous;
						this.progressBar1.Value = Math.Min(progress, 100);
						return;
					}
					this.progressBar1.Style = ProgressBarStyle.Marquee;
				});
			}
		}

		private void SetBattery(int progress)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					// Clamped to 0..100 on both sides, so -5 shows 0 and 130 shows 100.
					this.batteryBar.Value = Math.Max(Math.Min(progress, 100), 0);

				});
			}
		}

		private void SetStorage(int storage)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					// Value ends at the clamped percent with Minimum back at 0; for storage 73 the
					// steps are Minimum 73, Value 73, Minimum 0.
					int percent = Math.Max(Math.Min(storage, 100), 0);
					this.storageBar.Minimum = percent;
					this.storageBar.Value = percent;
					this.storageBar.Minimum = 0;
				});
			}
		}

		private void SetButton(string button, bool enabled)
		{
			if (base.IsHandleCreated)
			{
				this.Invoke((MethodInvoker)delegate
				{
					// A null name or an unknown button name changes nothing.
					if (button == null)
					{
						return;
					}
					switch (button)
					{
					case "link":
						this.linkButton.Enabled = enabled;
						// Enabling a button also shows its column and hides the paired one (8/9,
						// 10/11, 14/15); disabling leaves the columns alone. The link and unlink
						// pair is switched only in "order" mode.
						if (enabled && this.mode == "order")
						{
							this.SetColumn(8, true);
							this.SetColumn(9, false);
						}
						return;
					case "unlink":
						this.unlinkButton.Enabled = enabled;
						if (enabled && this.mode == "order")
						{
							this.SetColumn(8, false);
							this.SetColumn(9, true);
						}
						return;
					case "install":
						this.loadButton.Enabled = enabled;
						if (enabled)
						{
							this.SetColumn(10, true);
							this.SetColumn(11, false);
						}
						return;
					case "uninstall":
						this.uninstallButton.Enabled = enabled;
						if (enabled)
						{
							this.SetColumn(10, false);
							this.SetColumn(11, true);
						}
						return;
					case "update":
						this.updateButton.Enabled = enabled;
						return;
					case "reset":
						this.resetButton.Enabled = enabled;
						return;
					case "kiosk":
						this.kioskButton.Enabled = enabled;
						if (enabled)
						{
							this.SetColumn(14, true);
							this.SetColumn(15, false);
						}
						return;
					case "unkiosk":
						this.unKioskButton.Enabled = enabled;
						if (enabled)
						{
							this.SetColumn(14, false);
							this.SetColumn(15, true);
						}
						return;
					case "return":
						this.returnButton.Enabled = enabled;
						return;
					default:
						return;
					}
				});
			}
		}

		private void LoadInfos()
		{
			this.SetSerial(this.m360Device.serial);
			this.SetModel(this.m360Device.type);
			this.SetName(this.m360Device.device_name);
			if (this.m360Device.adbDevice != null) 
			{
				this.Log("Loading storage data...");
				long storage_capacity = this.m360Device.get_storage_capacity();
				long storage_left = this.m360Device.get_storage_left();
				// Used share = 1 - left/capacity, truncated by the int cast: capacity 64000 and
				// left 16000 give 0.75, so 75. A zero capacity or a negative amount left skips the
				// update, and the bar keeps its earlier value.
				if (storage_capacity > 0L && storage_left >= 0L)
				{
					double used = 1.0 - (double)storage_left / storage_capacity;
					this.SetStorage((int)(used * 100.0));
				}
				this.Log("Loading storage data done.");
				return;
			}
			// With no ADB connection the storage bar drops to 0.
			this.SetStorage(0);
		}

		private void LoadVersion()
		{
			this.SetVersion(this.m360Device.app_version);
		}

		/// <summary>
		/// Runs on loadThread. It sets is_busy so that a non-forced RefreshButtons stays idle
		/// during the load, and it forces its own refresh at the end.
		/// </summary>
		public void LoadDevice()
		{
			if (this.is_busy)
			{
				this.Log("I am busy, cannot loadDevice");
				return;
			}
			this.is_busy = true;
			this.Log("loading device.");
			// Polls every 500 ms, because the setters below would drop their values without a
			// handle.
			while (!base.IsHandleCreated)
			{
				System.Threading.Thread.Sleep(500);
				this.Log("Waiting for handle...");
			}
			this.SetStatus("Récupération des informations");
			// A fast load skips the ADB connection and treats the device as offline by nulling
			// adbDevice and adbManager; a device missing from Program.getDevice is treated the
			// same way. fastLoad is one-shot and cleared right after.
			if (!this.fastLoad && Program.getDevice(this.m360Device.serial) != null)
			{
				this.m360Device.load_ADB();
				this.Log("Device found");
			}
			else
			{
				this.Log("Device not found");
				this.m360Device.adbDevice = null;
				this.m360Device.adbManager = null;
			}
			this.fastLoad = false;
			this.SetProgress(0);
			this.LoadInfos();
			this.LoadVersion();
			this.SetBattery(this.m360Device.load_battery());
			// Client mode rejects a headset that is neither linked nor listed in Config.devices.
			// This branch returns with is_busy still true, so later LoadDevice calls return at
			// once until Init or Cancel clears it.
			if (this.mode == "client" && !this.m360Device.is_linked && !Config.devices.Contains(this.m360Device.serial))
			{
				this.SetStatus("Erreur : casque inconnu");
				this.SetButton("link", false);
				this.SetButton("unlink", false);
				this.SetButton("install", false);
				this.SetButton("uninstall", false);
				this.SetButton("reset", false);
				this.SetButton("update", false);
				this.SetButton("kiosk", false);
				this.SetButton("unkiosk", false);
				Program.ShowError("Le numéro de ce casque n'a pas été reconnu.\nContactez le service client.");
			}
			else
			{
				// An AdbException anywhere in the sync is only logged, and the buttons are still
				// refreshed and is_busy released below.
				try
				{
					// Sync runs only with a live ADB manager: update check, then the video, quiz
					// and group event files in that order.
					if (this.m360Device.adbManager != null)
					{
						this.CheckUpdates();
						this.SetStatus("Synchronisation");
						// When LoadEvents returns true, the matching file is removed from
						// Config.remote_folder on the device by a shell rm; a false result leaves
						// it in place.
						if (this.LoadEvents(this.m360Device, Config.events_videos_file, Config.api_event_video))
						{
							DeviceExtensions.ExecuteShellCommand(this.m360Device.adbClient, this.m360Device.adbDevice, "rm \"" + Config.remote_folder + Config.events_videos_file + "\"", null);
						}
						if (this.LoadEvents(this.m360Device, Config.events_quizzes_file, Config.api_event_quiz))
						{
							DeviceExtensions.ExecuteShellCommand(this.m360Device.adbClient, this.m360Device.adbDevice, "rm \"" + Config.remote_folder + Config.events_quizzes_file + "\"", null);
						}
						if (this.LoadEvents(this.m360Device, Config.events_groups_file, Config.api_event_group))
						{
							DeviceExtensions.ExecuteShellCommand(this.m360Device.adbClient, this.m360Device.adbDevice, "rm \"" + Config.remote_folder + Config.events_groups_file + "\"", null);
						}
						// The content event is sent only when the app is installed on the device.
						if (this.m360Device.has_app())
							Program.ContentEvent(this.m360Device);

					}
				}
				catch (AdbException e)
				{
					this.Log(e.Message);
				}
				this.RefreshButtons(true);
				this.is_busy = false;
			}
		}

		/// <summary>
		/// A forced call runs even while is_busy is set, which LoadDevice needs since it still
		/// holds the flag. Checks run in a fixed order: "admin_return" first, whatever the
		/// connection, then offline, then an unlinked device in order mode, then app installed,
		/// otherwise not installed.
		/// </summary>
		public void RefreshButtons(bool force = false)
		{
			this.Log("refreshing buttons...");
			if (!this.is_busy || force)
			{
				if (this.mode == "admin_return")
				{
					this.SetButton("return", true);
					this.SetStatus("Prêt");
				}
				else if (this.m360Device.adbManager == null)
				{
					this.Log("device is offline.");
					this.SetStatus("Hors ligne");
					this.SetButton("link", false);
					// While offline, unlink stays available for a linked device so it can still be
					// unlinked.
					this.SetButton("unlink", this.m360Device.is_linked);
					this.SetButton("install", false);
					this.SetButton("uninstall", false);
					this.SetButton("reset", false);
					this.SetButton("update", false);
					this.SetButton("kiosk", false);
					this.SetButton("unkiosk", false);
				}
				else if (this.mode == "order" && !this.m360Device.is_linked)
				{
					this.Log("device is online but unlinked.");
					this.SetStatus("Non lié");
					this.SetButton("link", true);
					this.SetButton("unlink", false);
					this.SetButton("install", false);
					this.SetButton("uninstall", false);
					this.SetButton("reset", false);
					this.SetButton("update", false);
					this.SetButton("kiosk", false);
					this.SetButton("unkiosk", false);
				}
				else if (this.m360Device.has_app())
				{
					this.Log("device is online and ready (1).");
					// upToDate only changes the status text; the same buttons are enabled either
					// way.
					if (m360Device.upToDate)
					{
						SetStatus("A jour");
					}
					else
					{
						SetStatus("Mise à jour nécessaire");
					}
					SetButton("link", false);
					SetButton("unlink", true);
					SetButton("install", false);
					SetButton("uninstall", true);
					SetButton("reset", true);
					SetButton("update", true);
					// Kiosk buttons are offered only outside order mode and for types listed in
					// Config.can_kiosk; isKioskMode picks which one of the pair is enabled.
					if (this.mode != "order" && Config.can_kiosk.Contains(this.m360Device.type))
					{
						if (this.m360Device.isKioskMode)
						{
							this.SetButton("kiosk", false);
							this.SetButton("unkiosk", true);
						}
						else
						{
							this.SetButton("kiosk", true);
							this.SetButton("unkiosk", false);
						}
					}
					else
					{
						Log("Cannot kiosk mode " + this.m360Device.type);
						SetButton("kiosk", false);
						SetButton("unkiosk", false);
					}
				}
				else
				{
					this.SetStatus("Application non installée");
					this.SetButton("link", false);
					this.SetButton("unlink", true);
					this.SetButton("install", true);
					this.SetButton("uninstall", false);
					this.SetButton("reset", false);
					this.SetButton("update", false);
					this.SetButton("kiosk", false);
					this.SetButton("unkiosk", false);
				}
				this.Log("refreshing buttons done.");
			}
		}

		/// <summary>
		/// Row 0 takes the full percent height and the control grows to 44 pixels, 20 more than
		/// HideLabels leaves.
		/// </summary>
		public void ShowLabels()
		{
			this.tableLayoutPanel1.RowStyles[0].Height = 100f;
			this.tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Percent;
            this.Height = 44;

        }

		public void HideLabels()
		{
			// Row 0 collapses to zero absolute height, leaving only the 24 pixel row of fields.
			this.tableLayoutPanel1.RowStyles[0].Height = 0f;
			this.tableLayoutPanel1.RowStyles[0].SizeType = SizeType.Absolute;
            this.Height = 24;
		}

		private long downloadedBytes;

		private long currentBytes;

		private int currentPercent;

		private long totalBytes;

		public M360Prep order;

		public M360Device m360Device;

		/// <summary>
		/// Holds the latest LoadDevice thread so that Init can abort it before starting another.
		/// </summary>
		private System.Threading.Thread loadThread;

		private System.Threading.Thread installThread;

		private CancellationTokenSource cancellationTokenSource;

		private readonly DeviceListForm parent;

		private LoaderLog loaderLog;

		private dynamic loaded_groups;

		private dynamic loaded_quizzes;

		private dynamic loaded_videos;

		/// <summary>
		/// Set by Init and read once by LoadDevice, which clears it.
		/// </summary>
		private bool fastLoad;

		/// <summary>
		/// Set by LoadDevice; cleared by Init, by Cancel and at the normal end of LoadDevice; read
		/// by RefreshButtons to skip non-forced refreshes.
		/// </summary>
		public bool is_busy;

		/// <summary>
		/// The code compares it with "order", "admin", "admin_return" and "client".
		/// </summary>
		private readonly string mode;

		/// <summary> 
		/// Variable nécessaire au concepteur.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button loadButton;

		private System.Windows.Forms.ProgressBar progressBar1;

		private System.Windows.Forms.TextBox versionBox;

		private System.Windows.Forms.Label versionLabel;

		private System.Windows.Forms.Label serialLabel;

		private System.Windows.Forms.TextBox SerialBox;

		private System.Windows.Forms.Label modelLabel;

		private System.Windows.Forms.TextBox modelBox;

		private System.Windows.Forms.Panel panel1;

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

		private System.Windows.Forms.Button updateButton;

		private System.Windows.Forms.Button uninstallButton;

		private System.Windows.Forms.Button resetButton;

		private System.Windows.Forms.Label progressLabel;

		private System.Windows.Forms.Label statusLabel;

		private System.Windows.Forms.TextBox statusText;

		private System.Windows.Forms.Label batteryLabel;

		private System.Windows.Forms.ProgressBar batteryBar;

		private System.Windows.Forms.Button linkButton;

		private System.Windows.Forms.Button unlinkButton;

		private System.Windows.Forms.Label nameLabel;

		private System.Windows.Forms.TextBox nameBox;

		private System.Windows.Forms.Label storageLabel;

		private System.Windows.Forms.ProgressBar storageBar;

		private System.Windows.Forms.Button kioskButton;

		private System.Windows.Forms.Button unKioskButton;

		private System.Windows.Forms.Button returnButton;
	}
}
