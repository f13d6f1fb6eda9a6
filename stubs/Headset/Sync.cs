// Stands in for a VR headset (device side of ADB): the sync: service (STAT, LIST, SEND, RECV, QUIT) on the storage folder.
using System;
using System.IO;
using System.Text;

namespace Headset {
    static class Sync {
        /// <summary>
        /// Every entry here reports one of these two fixed modes, while adbd reports the mode its
        /// stat of the path returns.
        /// </summary>
        const uint DIR_MODE = 0x41F9, FILE_MODE = 0x81B0;  // 040771 and 0100660, as on /sdcard
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static void Run(AdbStream s) {
            while (true) {
                byte[] h = s.Read(8);
                string id = Encoding.ASCII.GetString(h, 0, 4);
                int len = BitConverter.ToInt32(h, 4);
                if (id == "QUIT") return;
                if (len < 0 || len > 4096) { Fail(s, "bad sync request length"); return; }
                string arg = Encoding.UTF8.GetString(s.Read(len));
                switch (id) {
                    case "STAT": {
                        uint mode, size, mtime;
                        Info(Program.Host(arg), out mode, out size, out mtime);
                        s.Write(Message("STAT", mode, size, mtime));
                        break;
                    }
                    case "LIST": List(s, arg); break;
                    case "SEND": if (!Send(s, arg)) return; break;
                    case "RECV": Recv(s, arg); break;
                    default: Fail(s, "unknown sync command " + id); return;
                }
            }
        }

        static void Info(string host, out uint mode, out uint size, out uint mtime) {
            mode = size = mtime = 0;
            if (Directory.Exists(host)) {
                mode = DIR_MODE;
                size = 4096;
                mtime = Unix(Directory.GetLastWriteTimeUtc(host));
            } else if (File.Exists(host)) {
                FileInfo fi = new FileInfo(host);
                mode = FILE_MODE;
                size = (uint)fi.Length;
                mtime = Unix(fi.LastWriteTimeUtc);
            }
        }

        static void List(AdbStream s, string path) {
            string host = Program.Host(path);
            MemoryStream ms = new MemoryStream();
            if (Directory.Exists(host)) {
                string parent = host == Program.Storage ? host : Path.GetDirectoryName(host);
                AddEntry(ms, ".", host);
                AddEntry(ms, "..", parent);
                foreach (string entry in Directory.GetFileSystemEntries(host)) AddEntry(ms, Path.GetFileName(entry), entry);
            }
            byte[] done = Message("DONE", 0, 0, 0, 0);
            ms.Write(done, 0, done.Length);
            s.Write(ms.ToArray());
        }

        static void AddEntry(MemoryStream ms, string name, string host) {
            uint mode, size, mtime;
            Info(host, out mode, out size, out mtime);
            byte[] n = Encoding.UTF8.GetBytes(name);
            byte[] head = Message("DENT", mode, size, mtime, (uint)n.Length);
            ms.Write(head, 0, head.Length);
            ms.Write(n, 0, n.Length);
        }

        // SEND "path,mode", then DATA... DONE(mtime); answers OKAY or FAIL. Returns false when the stream is unusable.
        static bool Send(AdbStream s, string spec) {
            // The mode after the last comma is dropped here; adbd reads it and creates a symlink
            // when it names one.
            int comma = spec.LastIndexOf(',');
            string path = comma >= 0 ? spec.Substring(0, comma) : spec;
            string host = Program.Host(path), error = null;
            FileStream fs = null;
            if (Program.RefuseAppFolder && Program.InAppFolder(path)) error = "secure_mkdirs() failed: mkdir failed";
            else try {
                Directory.CreateDirectory(Path.GetDirectoryName(host));  // parent folders, as adbd does
                if (Directory.Exists(host)) error = "couldn't create file: Is a directory";
                else fs = new FileStream(host, FileMode.Create, FileAccess.Write);
            } catch (Exception e) { error = "secure_mkdirs() failed: " + e.Message; }
            long total = 0;
            uint mtime;
            try {
                while (true) {
                    byte[] h = s.Read(8);
                    string id = Encoding.ASCII.GetString(h, 0, 4);
                    uint n = BitConverter.ToUInt32(h, 4);
                    if (id == "DONE") { mtime = n; break; }
                    if (id != "DATA" || n > 1024 * 1024) { Fail(s, "invalid data message"); return false; }
                    byte[] data = s.Read((int)n);
                    total += n;
                    if (fs != null && error == null) {
                        try { fs.Write(data, 0, data.Length); } catch (Exception e) { error = "write failed: " + e.Message; }
                    }
                }
            } finally {
                if (fs != null) fs.Close();
            }
            if (error == null) {
                try { File.SetLastWriteTimeUtc(host, Epoch.AddSeconds(mtime)); } catch (Exception) { }
                Program.Log("push " + Program.Canon(path) + " (" + total + " bytes)");
                s.Write(Message("OKAY", 0));
            } else {
                if (fs != null) try { File.Delete(host); } catch (Exception) { }
                Program.Log("push " + Program.Canon(path) + " refused: " + error);
                Fail(s, error);
            }
            return true;
        }

        static void Recv(AdbStream s, string path) {
            string host = Program.Host(path);
            if (!File.Exists(host)) {
                Program.Log("pull " + Program.Canon(path) + ": no such file");
                Fail(s, Directory.Exists(host) ? "open failed: Is a directory" : "open failed: No such file or directory");
                return;
            }
            // DATA messages are gathered up to the max payload, and DONE rides with the last of them:
            // a lone small WRTE after another would wait on delayed ACKs between the adb server and its client.
            long total = 0;
            MemoryStream pending = new MemoryStream();
            using (FileStream fs = new FileStream(host, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                byte[] buf = new byte[65536];
                int n;
                while ((n = fs.Read(buf, 0, buf.Length)) > 0) {
                    byte[] head = Message("DATA", (uint)n);
                    pending.Write(head, 0, head.Length);
                    pending.Write(buf, 0, n);
                    total += n;
                    if (pending.Length >= s.MaxPayload) {
                        if (!s.Write(pending.ToArray())) return;
                        pending.SetLength(0);
                    }
                }
            }
            byte[] done = Message("DONE", 0);
            pending.Write(done, 0, done.Length);
            s.Write(pending.ToArray());
            Program.Log("pull " + Program.Canon(path) + " (" + total + " bytes)");
        }

        static void Fail(AdbStream s, string message) {
            byte[] m = Encoding.UTF8.GetBytes(message);
            byte[] head = Message("FAIL", (uint)m.Length);
            byte[] msg = new byte[head.Length + m.Length];
            head.CopyTo(msg, 0);
            m.CopyTo(msg, head.Length);
            s.Write(msg);
        }

        static byte[] Message(string id, params uint[] values) {
            byte[] msg = new byte[4 + 4 * values.Length];
            Encoding.ASCII.GetBytes(id).CopyTo(msg, 0);
            for (int i = 0; i < values.Length; i++) BitConverter.GetBytes(values[i]).CopyTo(msg, 4 + 4 * i);
            return msg;
        }

        static uint Unix(DateTime utc) { return (uint)Math.Max(0, (utc - Epoch).TotalSeconds); }
    }
}
