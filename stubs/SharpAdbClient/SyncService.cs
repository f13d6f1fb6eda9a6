// Stand-in replacement for the SharpAdbClient library: the sync service (file transfer with a device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using SharpAdbClient.Exceptions;

namespace SharpAdbClient
{
    /// <summary>An entry of STAT or LIST. ToString() returns its path (the bare name for LIST).</summary>
    public class FileStatistics
    {
        public string Path { get; set; }

        public int FileMode { get; set; }

        public long Size { get; set; }

        public DateTime Time { get; set; }

        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>Sync mode on one adb server connection switched to a device (host:transport, then sync:).</summary>
    public class SyncService : IDisposable
    {
        private const int MaxChunk = 64 * 1024;
        private readonly AdbSocket socket;

        public SyncService(AdbSocket socket, DeviceData device)
        {
            this.socket = socket;
            try
            {
                socket.SetDevice(device);
                socket.SendAdbRequest("sync:");
                socket.ReadAdbResponse();
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }

        public FileStatistics Stat(string path)
        {
            SendRequest("STAT", path);
            ExpectId("STAT");
            return ReadStatistics(path);
        }

        /// <summary>The entries of a folder, "." and ".." included.</summary>
        public IEnumerable<FileStatistics> GetDirectoryListing(string path)
        {
            SendRequest("LIST", path);
            List<FileStatistics> entries = new List<FileStatistics>();
            while (true)
            {
                string id = ReadId();
                if (id == "DONE")
                {
                    socket.ReadExactly(16);
                    return entries;
                }
                if (id != "DENT")
                {
                    throw Unexpected(id);
                }
                FileStatistics entry = ReadStatistics(null);
                entry.Path = Encoding.UTF8.GetString(socket.ReadExactly(ReadInt()));
                entries.Add(entry);
            }
        }

        /// <summary>Sends the stream to the device as path. permissions are octal digits (777 for 0777).
        /// A FAIL from the device throws AdbException with its text. Progress is in percent.</summary>
        public void Push(Stream stream, string path, int permissions, DateTime timestamp, IProgress<int> progress, CancellationToken token)
        {
            int mode = Convert.ToInt32(permissions.ToString(), 8) | 0x8000;
            SendRequest("SEND", path + "," + mode);
            long total = stream.CanSeek ? stream.Length - stream.Position : 0;
            long sent = 0;
            int percent = 0;
            byte[] buffer = new byte[8 + MaxChunk];
            Encoding.ASCII.GetBytes("DATA", 0, 4, buffer, 0);
            try
            {
                int read;
                while ((read = stream.Read(buffer, 8, MaxChunk)) > 0)
                {
                    token.ThrowIfCancellationRequested();
                    if (socket.Stream.DataAvailable)
                    {
                        // The device answered before the end of the data: that can only be a FAIL.
                        throw Unexpected(ReadId());
                    }
                    WriteInt(buffer, 4, read);
                    socket.Stream.Write(buffer, 0, 8 + read);
                    sent += read;
                    if (total > 0 && sent * 100 / total > percent)
                    {
                        percent = (int)(sent * 100 / total);
                        progress?.Report(percent);
                    }
                }
                WriteRequest("DONE", (int)DateTimeHelper.ToUnixEpoch(timestamp), null);
            }
            catch (IOException e)
            {
                // The device may have sent a FAIL and closed the stream: its text is the better message.
                throw FailOr(e);
            }
            ExpectId("OKAY");
            socket.ReadExactly(4);
            if (percent < 100)
            {
                progress?.Report(100);
            }
        }

        /// <summary>Copies the device's file into the stream. A FAIL throws AdbException with its text.</summary>
        public void Pull(string path, Stream stream, IProgress<int> progress = null, CancellationToken token = default)
        {
            long total = progress != null ? Stat(path).Size : 0;
            long received = 0;
            int percent = 0;
            SendRequest("RECV", path);
            while (true)
            {
                token.ThrowIfCancellationRequested();
                string id = ReadId();
                if (id == "DONE")
                {
                    socket.ReadExactly(4);
                    if (percent < 100)
                    {
                        progress?.Report(100);
                    }
                    return;
                }
                if (id != "DATA")
                {
                    throw Unexpected(id);
                }
                byte[] data = socket.ReadExactly(ReadInt());
                stream.Write(data, 0, data.Length);
                received += data.Length;
                if (total > 0 && received * 100 / total > percent)
                {
                    percent = (int)Math.Min(100, received * 100 / total);
                    progress?.Report(percent);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                WriteRequest("QUIT", 0, null);
            }
            catch (Exception)
            {
            }
            socket.Dispose();
        }

        private void SendRequest(string id, string path)
        {
            byte[] data = Encoding.UTF8.GetBytes(path);
            WriteRequest(id, data.Length, data);
        }

        /// <summary>Writes id, a uint32 and then the bytes given (if any), in one write.</summary>
        private void WriteRequest(string id, int value, byte[] data)
        {
            byte[] buffer = new byte[8 + (data?.Length ?? 0)];
            Encoding.ASCII.GetBytes(id, 0, 4, buffer, 0);
            WriteInt(buffer, 4, value);
            data?.CopyTo(buffer, 8);
            socket.Stream.Write(buffer, 0, buffer.Length);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private string ReadId()
        {
            return Encoding.ASCII.GetString(socket.ReadExactly(4));
        }

        private int ReadInt()
        {
            return BitConverter.ToInt32(socket.ReadExactly(4), 0);
        }

        private FileStatistics ReadStatistics(string path)
        {
            return new FileStatistics
            {
                Path = path,
                FileMode = ReadInt(),
                Size = (uint)ReadInt(),
                Time = DateTimeHelper.FromUnixEpoch((uint)ReadInt())
            };
        }

        /// <summary>Reads an id; a FAIL throws AdbException with its message, another id than expected throws too.</summary>
        private void ExpectId(string expected)
        {
            string id = ReadId();
            if (id != expected)
            {
                throw Unexpected(id);
            }
        }

        /// <summary>After a broken write: the device's FAIL text when it sent one, else the error itself.</summary>
        private AdbException FailOr(Exception error)
        {
            try
            {
                string id = ReadId();
                if (id == "FAIL")
                {
                    return Unexpected(id);
                }
            }
            catch (Exception)
            {
            }
            return new AdbException(error.Message, error);
        }

        private AdbException Unexpected(string id)
        {
            if (id == "FAIL")
            {
                return new AdbException(Encoding.UTF8.GetString(socket.ReadExactly(ReadInt())));
            }
            return new AdbException("Unexpected sync answer: " + id);
        }
    }
}
