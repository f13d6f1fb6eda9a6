// Stands in for a VR headset (device side of ADB): options, headset state, and the ADB transport over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Headset {
    static class Program {
        internal static int Port = 6001, Battery = 87;
        internal static long SizeMb = 30000;
        internal static string Storage = "headset-storage", Model = "Pacific", Name = null, Os = "3.9.1";
        internal static bool RefuseAppFolder;

        // Headset state, kept in STATE_FILE at the root of the storage folder (not reachable from /sdcard).
        const string STATE_FILE = "headset-state.txt";
        internal static readonly object StateLock = new object();
        internal static Dictionary<string, string> Packages = new Dictionary<string, string>();  // package -> versionName
        internal static Dictionary<string, string> Settings = new Dictionary<string, string>();  // "global/key" -> value
        internal static HashSet<string> Disabled = new HashSet<string>();
        internal static string Wifi = "", Home = "";

        static int Main(string[] args) {
            try {
                for (int i = 0; i < args.Length; i++) {
                    string a = args[i];
                    if (a == "--refuse-app-folder") { RefuseAppFolder = true; continue; }
                    if (i + 1 >= args.Length) throw new ArgumentException("missing value for " + a);
                    string v = args[++i];
                    switch (a) {
                        case "--port": Port = int.Parse(v); break;
                        case "--storage": Storage = v; break;
                        case "--model": Model = v; break;
                        case "--name": Name = v; break;
                        case "--battery": Battery = int.Parse(v); break;
                        case "--os": Os = v; break;
                        case "--size-mb": SizeMb = long.Parse(v); break;
                        default: throw new ArgumentException("unknown option " + a);
                    }
                }
                if (Port >= 5555 && Port <= 5585) throw new ArgumentException("ports 5555-5585 are probed by the adb server as emulators; pick another");
            } catch (Exception e) {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: mono Headset.exe [--port 6001] [--storage DIR] [--model Pacific] [--name NAME] [--battery 87] [--os 3.9.1] [--size-mb 30000] [--refuse-app-folder]");
                return 2;
            }
            Storage = Path.GetFullPath(Storage);
            foreach (string dir in new[] { "sdcard/Android/data", "sdcard/Documents", "sdcard/Download" }) Directory.CreateDirectory(Path.Combine(Storage, dir));
            Directory.CreateDirectory(Path.Combine(Storage, "data/local/tmp"));
            LoadState();
            if (Name != null || !Settings.ContainsKey("global/device_name")) Settings["global/device_name"] = Name ?? "Casque";
            SaveState();

            TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Log("listening on 127.0.0.1:" + Port + " (model " + Model + ", OS " + Os + ", storage " + Storage
                + (RefuseAppFolder ? ", app folder refuses pushes" : "") + "); attach with: adb connect 127.0.0.1:" + Port);
            while (true) {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Connection(client).Run()) { IsBackground = true }.Start();
            }
        }

        internal static void Log(string message) {
            Console.WriteLine("[" + DateTime.Now.ToString("HH:mm:ss") + " " + (Name ?? Model) + " :" + Port + "] " + message);
        }

        static void LoadState() {
            string path = Path.Combine(Storage, STATE_FILE);
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path)) {
                string[] p = line.Split('\t');
                if (p[0] == "pkg" && p.Length == 3) Packages[p[1]] = p[2];
                else if (p[0] == "set" && p.Length == 3) Settings[p[1]] = p[2];
                else if (p[0] == "off" && p.Length == 2) Disabled.Add(p[1]);
                else if (p[0] == "wifi" && p.Length == 2) Wifi = p[1];
                else if (p[0] == "home" && p.Length == 2) Home = p[1];
            }
        }

        internal static void SaveState() {
            lock (StateLock) {
                List<string> lines = new List<string>();
                lines.AddRange(Packages.Select(kv => "pkg\t" + kv.Key + "\t" + kv.Value));
                lines.AddRange(Settings.Select(kv => "set\t" + kv.Key + "\t" + kv.Value.Replace('\t', ' ').Replace('\n', ' ')));
                lines.AddRange(Disabled.Select(p => "off\t" + p));
                if (Wifi != "") lines.Add("wifi\t" + Wifi);
                if (Home != "") lines.Add("home\t" + Home);
                File.WriteAllLines(Path.Combine(Storage, STATE_FILE), lines);
            }
        }

        // Device path -> canonical device path: "//" and "." collapsed, ".." resolved, and the aliases of
        // the shared storage (/storage/emulated/0, /storage/self/primary, /mnt/sdcard) folded onto /sdcard.
        internal static string Canon(string devicePath) {
            List<string> parts = new List<string>();
            foreach (string p in devicePath.Replace('\\', '/').Split('/')) {
                if (p == "" || p == ".") continue;
                if (p == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); } else parts.Add(p);
            }
            string canon = "/" + string.Join("/", parts);
            foreach (string alias in new[] { "/storage/emulated/0", "/storage/self/primary", "/mnt/sdcard" })
                if (canon == alias || canon.StartsWith(alias + "/")) return "/sdcard" + canon.Substring(alias.Length);
            return canon;
        }

        internal static string Host(string devicePath) {
            string canon = Canon(devicePath);
            return canon == "/" ? Storage : Path.Combine(Storage, canon.Substring(1));
        }

        // True for /sdcard/Android/data/<anything>/..., the folder newer Android refuses to adb pushes.
        internal static bool InAppFolder(string devicePath) {
            string canon = Canon(devicePath);
            return canon.StartsWith("/sdcard/Android/data/") && canon.IndexOf('/', "/sdcard/Android/data/".Length) > 0;
        }
    }

    // One TCP connection from the adb server: reads messages, dispatches them to the open streams.
    class Connection {
        internal const uint CNXN = 0x4e584e43, OPEN = 0x4e45504f, OKAY = 0x59414b4f, WRTE = 0x45545257, CLSE = 0x45534c43;
        const int MY_MAX_PAYLOAD = 262144;
        readonly TcpClient client;
        readonly NetworkStream net;
        readonly object writeLock = new object();
        readonly Dictionary<uint, AdbStream> streams = new Dictionary<uint, AdbStream>();
        uint nextId = 1;
        internal int MaxPayload = 4096;

        public Connection(TcpClient client) {
            this.client = client;
            client.NoDelay = true;
            net = client.GetStream();
        }

        public void Run() {
            try {
                while (true) {
                    byte[] h = ReadExact(24);
                    uint cmd = BitConverter.ToUInt32(h, 0), arg0 = BitConverter.ToUInt32(h, 4), arg1 = BitConverter.ToUInt32(h, 8);
                    uint len = BitConverter.ToUInt32(h, 12);
                    if (BitConverter.ToUInt32(h, 20) != (cmd ^ 0xFFFFFFFF) || len > 16 * 1024 * 1024) throw new IOException("bad message header");
                    Handle(cmd, arg0, arg1, ReadExact((int)len));
                }
            } catch (Exception e) {
                if (!(e is IOException || e is ObjectDisposedException)) Program.Log("connection error: " + e);
            } finally {
                List<AdbStream> open;
                lock (streams) { open = streams.Values.ToList(); streams.Clear(); }
                foreach (AdbStream s in open) s.OnClose();
                client.Close();
                Program.Log("adb server disconnected");
            }
        }

        void Handle(uint cmd, uint arg0, uint arg1, byte[] data) {
            AdbStream s = null;
            if (cmd == OKAY || cmd == WRTE || cmd == CLSE) lock (streams) streams.TryGetValue(arg1, out s);
            switch (cmd) {
                // Answers CNXN straight away; a real headset with adb authentication on first
                // replies with AUTH and waits for the key to be accepted.
                case CNXN:
                    MaxPayload = (int)Math.Min(MY_MAX_PAYLOAD, arg1);
                    // The banner lists only the cmd feature, while a real device advertises many
                    // more, such as shell_v2.
                    string banner = "device::ro.product.name=" + Program.Model.ToLowerInvariant() + ";ro.product.model=" + Program.Model
                        + ";ro.product.device=" + Program.Model.ToLowerInvariant() + ";features=cmd";
                    Send(CNXN, 0x01000001, MY_MAX_PAYLOAD, Encoding.ASCII.GetBytes(banner));
                    Program.Log("adb server connected (" + Encoding.ASCII.GetString(data).TrimEnd('\0') + ")");
                    break;
                case OPEN:
                    string service = Encoding.UTF8.GetString(data).TrimEnd('\0');
                    // Only shell:, exec: and sync: are served; a real adbd also serves others such
                    // as reboot: and root:, which this stub closes at once.
                    if (!(service.StartsWith("shell:") || service.StartsWith("exec:") || service == "sync:")) {
                        Program.Log("refused service " + service);
                        Send(CLSE, 0, arg0, null);
                        break;
                    }
                    lock (streams) { s = new AdbStream(this, nextId++, arg0); streams[s.Local] = s; }
                    Send(OKAY, s.Local, arg0, null);  // sent before the service thread may write
                    new Thread(() => s.Run(service)) { IsBackground = true }.Start();
                    break;
                case OKAY:
                    if (s != null) s.OnOkay();
                    break;
                case WRTE:
                    if (s == null) break;
                    s.OnData(data);
                    Send(OKAY, arg1, arg0, null);
                    break;
                case CLSE:
                    if (s == null) break;
                    Remove(arg1);
                    if (s.OnClose()) Send(CLSE, arg1, arg0, null);
                    break;
            }
        }

        internal void Remove(uint local) { lock (streams) streams.Remove(local); }

        internal void Send(uint cmd, uint arg0, uint arg1, byte[] data) {
            data = data ?? new byte[0];
            uint sum = 0;
            foreach (byte b in data) sum += b;
            byte[] msg = new byte[24 + data.Length];
            uint[] head = { cmd, arg0, arg1, (uint)data.Length, sum, cmd ^ 0xFFFFFFFF };
            for (int i = 0; i < 6; i++) BitConverter.GetBytes(head[i]).CopyTo(msg, i * 4);
            data.CopyTo(msg, 24);
            try {
                lock (writeLock) net.Write(msg, 0, msg.Length);
            } catch (Exception) { client.Close(); }
        }

        byte[] ReadExact(int n) {
            byte[] buf = new byte[n];
            for (int got = 0; got < n;) {
                int k = net.Read(buf, got, n - got);
                if (k <= 0) throw new IOException("connection closed");
                got += k;
            }
            return buf;
        }
    }

    // One open stream: incoming WRTE data is queued for the service thread; outgoing writes wait for OKAY.
    class AdbStream {
        readonly Connection conn;
        internal readonly uint Local, Remote;
        readonly object gate = new object();
        readonly Queue<byte[]> inbox = new Queue<byte[]>();
        byte[] current;
        int currentPos;
        bool closed, canWrite = true;

        internal int MaxPayload { get { return conn.MaxPayload; } }

        public AdbStream(Connection conn, uint local, uint remote) { this.conn = conn; Local = local; Remote = remote; }

        public void Run(string service) {
            try {
                if (service == "sync:") Sync.Run(this);
                else Write(Encoding.UTF8.GetBytes(Shell.Run(service.Substring(service.IndexOf(':') + 1), this)));
            } catch (EndOfStreamException) {
            } catch (Exception e) {
                Program.Log("service " + service + " failed: " + e);
            } finally {
                Close();
            }
        }

        public void OnData(byte[] data) { lock (gate) { if (data.Length > 0) inbox.Enqueue(data); Monitor.PulseAll(gate); } }
        public void OnOkay() { lock (gate) { canWrite = true; Monitor.PulseAll(gate); } }

        // Returns true when the stream was still open (the caller then answers the peer's CLSE).
        public bool OnClose() {
            lock (gate) { bool was = !closed; closed = true; Monitor.PulseAll(gate); return was; }
        }

        public bool Write(byte[] data) {
            for (int off = 0; off < data.Length;) {
                int n = Math.Min(data.Length - off, conn.MaxPayload);
                lock (gate) {
                    while (!canWrite && !closed) Monitor.Wait(gate);
                    if (closed) return false;
                    canWrite = false;
                }
                byte[] chunk = new byte[n];
                Buffer.BlockCopy(data, off, chunk, 0, n);
                conn.Send(Connection.WRTE, Local, Remote, chunk);
                off += n;
            }
            return true;
        }

        public byte[] Read(int n) {
            byte[] buf = new byte[n];
            lock (gate) {
                for (int got = 0; got < n;) {
                    if (current == null || currentPos == current.Length) {
                        while (inbox.Count == 0 && !closed) Monitor.Wait(gate);
                        if (inbox.Count == 0) throw new EndOfStreamException();
                        current = inbox.Dequeue();
                        currentPos = 0;
                    }
                    int k = Math.Min(n - got, current.Length - currentPos);
                    Buffer.BlockCopy(current, currentPos, buf, got, k);
                    currentPos += k;
                    got += k;
                }
            }
            return buf;
        }

        // Waits for the OKAY of the last WRTE, then sends CLSE (unless the server closed first).
        public void Close() {
            lock (gate) {
                DateTime deadline = DateTime.Now.AddSeconds(5);
                while (!canWrite && !closed && DateTime.Now < deadline) Monitor.Wait(gate, 500);
                if (closed) return;
                closed = true;
            }
            conn.Remove(Local);
            conn.Send(Connection.CLSE, Local, Remote, null);
        }
    }
}
