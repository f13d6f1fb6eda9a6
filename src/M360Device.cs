using System;
using System.Linq;
using System.Net.Sockets;
using SharpAdbClient;
using SharpAdbClient.DeviceCommands;
using SharpAdbClient.Exceptions;

namespace Assembly_CSharp
{
    /// <summary>
    /// A headset: what the API says of it (load_JSON) and what it answers over ADB (load_ADB).
    /// </summary>
    public class M360Device
    {
        public string serial;
        public string type;
        public string device_name;
        public string client_number;
        public bool is_linked;
        public bool isKioskMode;
        public bool upToDate;
        public string contentHash;
        // The version the loader installed, or read from the headset; null until read.
        public string installed_app_version;
        public DateTime deviceDateTime;
        public DeviceData adbDevice;
        public AdbClient adbClient;
        public PackageManager adbManager;

        /// <summary>
        /// The app's version on the headset, "" when it is not installed or the headset is offline.
        /// </summary>
        public string app_version
        {
            get
            {
                if (installed_app_version == null && adbDevice != null)
                {
                    string line = Shell("dumpsys package " + Config.package_name).Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("versionName="));
                    installed_app_version = line?.Substring("versionName=".Length) ?? "";
                }
                return installed_app_version ?? "";
            }
        }

        /// <summary>
        /// A headset of an order, as the API lists it; such a headset is linked.
        /// </summary>
        public void load_JSON(dynamic data)
        {
            serial = data.serial;
            type = data.type;
            device_name = data.name;
            client_number = data.clientNumber;
            is_linked = true;
        }

        public void load_ADB()
        {
            adbDevice = Program.getDevice(serial);
            if (adbDevice == null || adbDevice.State != DeviceState.Online)
            {
                adbDevice = null;
                adbClient = null;
                adbManager = null;
                return;
            }
            adbClient = new AdbClient();
            adbManager = new PackageManager(adbClient, adbDevice);
            installed_app_version = null;
            type = Shell("getprop ro.product.model");
            device_name = Shell("settings get global device_name");
            isKioskMode = Shell("settings get global kiosk_mode") == "1";
            if (long.TryParse(Shell("date +%s"), out long seconds))
                deviceDateTime = DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        private string Shell(string command)
        {
            if (adbDevice == null)
                return "";
            try
            {
                ConsoleOutputReceiver receiver = new ConsoleOutputReceiver();
                adbClient.ExecuteShellCommand(adbDevice, command, receiver);
                return receiver.ToString().Trim();
            }
            catch (Exception ex) when (ex is AdbException || ex is SocketException)
            {
                Program.Log(command + " : " + ex.Message, "M360Device", this);
                return "";
            }
        }

        /// <summary>
        /// The columns of `df -k /sdcard`: 1K-blocks, Used, Available; -1 when unknown.
        /// </summary>
        private long Storage(int column)
        {
            string[] lines = Shell("df -k /sdcard").Split('\n');
            string[] values = lines.Last().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length < 2 || values.Length <= column || !long.TryParse(values[column], out long kilobytes))
                return -1;
            return kilobytes * 1024;
        }

        public long get_storage_capacity() => Storage(1);

        public long get_storage_left() => Storage(3);

        public int load_battery()
        {
            string line = Shell("dumpsys battery").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("level:"));
            return line != null && int.TryParse(line.Substring("level:".Length).Trim(), out int level) ? level : 0;
        }

        public string get_os_version() => Shell("getprop ro.build.display.id");

        public bool has_app() => app_version != "";

        public void activateKiosk() => Shell("settings put global kiosk_mode 1");

        public void deactivateKiosk() => Shell("settings put global kiosk_mode 0");
    }
}
