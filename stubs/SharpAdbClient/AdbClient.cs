// Stand-in replacement for the SharpAdbClient library: the client, the device data, shell output
// receivers and the device monitor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SharpAdbClient
{
    public enum DeviceState
    {
        Unknown,
        Offline,
        Online,
        Unauthorized,
        Authorizing,
        Connecting,
        BootLoader,
        Recovery,
        Sideload,
        Host,
        NoPermissions
    }

    /// <summary>A device as listed by the adb server.</summary>
    public class DeviceData
    {
        public string Serial { get; set; }

        public DeviceState State { get; set; }

        public override string ToString()
        {
            return Serial;
        }

        /// <summary>Parses the lines "SERIAL\tSTATE" of host:devices and host:track-devices.</summary>
        internal static List<DeviceData> ParseList(string list)
        {
            List<DeviceData> devices = new List<DeviceData>();
            foreach (string line in list.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = line.TrimEnd('\r').Split('\t');
                if (parts.Length >= 2)
                {
                    devices.Add(new DeviceData { Serial = parts[0], State = ParseState(parts[1]) });
                }
            }
            return devices;
        }

        private static DeviceState ParseState(string state)
        {
            switch (state)
            {
                case "device": return DeviceState.Online;
                case "offline": return DeviceState.Offline;
                case "unauthorized": return DeviceState.Unauthorized;
                case "authorizing": return DeviceState.Authorizing;
                case "connecting": return DeviceState.Connecting;
                case "bootloader": return DeviceState.BootLoader;
                case "recovery": return DeviceState.Recovery;
                case "sideload": return DeviceState.Sideload;
                case "host": return DeviceState.Host;
                default: return state.StartsWith("no permissions") ? DeviceState.NoPermissions : DeviceState.Unknown;
            }
        }
    }

    public interface IShellOutputReceiver
    {
        /// <summary>Called for every line of output (without its line end).</summary>
        void AddOutput(string line);

        /// <summary>Called once the command has ended.</summary>
        void Flush();
    }

    /// <summary>Keeps all the output of a shell command; ToString() returns it.</summary>
    public class ConsoleOutputReceiver : IShellOutputReceiver
    {
        private readonly StringBuilder output = new StringBuilder();

        public void AddOutput(string line)
        {
            lock (output)
            {
                output.Append(line).Append('\n');
            }
        }

        public void Flush()
        {
        }

        public override string ToString()
        {
            lock (output)
            {
                return output.ToString();
            }
        }
    }

    public class AdbClient
    {
        public const int AdbServerPort = 5037;

        internal IPEndPoint EndPoint { get; } = new IPEndPoint(IPAddress.Loopback, AdbServerPort);

        /// <summary>The devices the adb server knows (host:devices).</summary>
        public List<DeviceData> GetDevices()
        {
            using (AdbSocket socket = new AdbSocket(EndPoint))
            {
                socket.SendAdbRequest("host:devices");
                socket.ReadAdbResponse();
                return DeviceData.ParseList(socket.ReadString());
            }
        }

        /// <summary>Runs shell:COMMAND on the device; its output goes line by line to the receiver
        /// (null: read and dropped). Returns when the device ends the command.</summary>
        public void ExecuteShellCommand(DeviceData device, string command, IShellOutputReceiver receiver)
        {
            using (AdbSocket socket = new AdbSocket(EndPoint))
            {
                socket.SetDevice(device);
                socket.SendAdbRequest("shell:" + command);
                socket.ReadAdbResponse();
                using (StreamReader reader = new StreamReader(socket.Stream, new UTF8Encoding(false)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        receiver?.AddOutput(line);
                    }
                }
                receiver?.Flush();
            }
        }
    }

    public class DeviceDataEventArgs : EventArgs
    {
        public DeviceDataEventArgs(DeviceData device)
        {
            Device = device;
        }

        public DeviceData Device { get; }
    }

    /// <summary>Follows host:track-devices and raises DeviceConnected when a serial comes online,
    /// DeviceDisconnected when an online serial goes away (or leaves the online state).
    /// The events are raised on the monitor's background thread.</summary>
    public class DeviceMonitor : IDisposable
    {
        private readonly AdbSocket socket;
        private readonly Dictionary<string, DeviceData> online = new Dictionary<string, DeviceData>();
        private Thread thread;
        private volatile bool disposed;

        public event EventHandler<DeviceDataEventArgs> DeviceConnected;

        public event EventHandler<DeviceDataEventArgs> DeviceDisconnected;

        public DeviceMonitor(AdbSocket socket, object logger)
        {
            this.socket = socket;
        }

        public void Start()
        {
            if (thread != null)
            {
                return;
            }
            socket.SendAdbRequest("host:track-devices");
            socket.ReadAdbResponse();
            thread = new Thread(Run) { IsBackground = true, Name = "DeviceMonitor" };
            thread.Start();
        }

        private void Run()
        {
            try
            {
                while (!disposed)
                {
                    Update(DeviceData.ParseList(socket.ReadString()));
                }
            }
            catch (Exception) when (disposed)
            {
            }
            catch (Exception)
            {
                // The server went away: every device is gone with it.
                Update(new List<DeviceData>());
            }
        }

        private void Update(List<DeviceData> devices)
        {
            List<DeviceData> current = devices.Where(d => d.State == DeviceState.Online).ToList();
            foreach (string serial in online.Keys.Where(s => current.All(d => d.Serial != s)).ToList())
            {
                DeviceData gone = devices.FirstOrDefault(d => d.Serial == serial)
                    ?? new DeviceData { Serial = serial, State = DeviceState.Offline };
                online.Remove(serial);
                Raise(DeviceDisconnected, gone);
            }
            foreach (DeviceData device in current.Where(d => !online.ContainsKey(d.Serial)))
            {
                online[device.Serial] = device;
                Raise(DeviceConnected, device);
            }
        }

        /// <summary>A handler's exception must not stop the monitor.</summary>
        private void Raise(EventHandler<DeviceDataEventArgs> handler, DeviceData device)
        {
            try
            {
                handler?.Invoke(this, new DeviceDataEventArgs(device));
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            disposed = true;
            socket.Dispose();
        }
    }
}
