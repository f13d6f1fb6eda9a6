// Stand-in replacement for the SharpAdbClient library: the TCP connection to the adb server,
// the exceptions and the time helper.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SharpAdbClient.Exceptions;

namespace SharpAdbClient
{
    /// <summary>One TCP connection to the adb server (127.0.0.1:5037 by default).</summary>
    public class AdbSocket : IDisposable
    {
        private readonly TcpClient client;

        internal NetworkStream Stream { get; }

        public AdbSocket(IPEndPoint endPoint)
        {
            client = new TcpClient(endPoint.AddressFamily);
            client.NoDelay = true;
            client.Connect(endPoint);
            Stream = client.GetStream();
        }

        /// <summary>Sends a request: 4 hex digits of length, then the payload.</summary>
        internal void SendAdbRequest(string request)
        {
            byte[] payload = Encoding.UTF8.GetBytes(request);
            byte[] data = new byte[4 + payload.Length];
            Encoding.ASCII.GetBytes(payload.Length.ToString("X4"), 0, 4, data, 0);
            Buffer.BlockCopy(payload, 0, data, 4, payload.Length);
            Stream.Write(data, 0, data.Length);
        }

        /// <summary>Reads OKAY, or throws AdbException with the text of a FAIL.</summary>
        internal void ReadAdbResponse()
        {
            string status = Encoding.ASCII.GetString(ReadExactly(4));
            if (status == "OKAY")
            {
                return;
            }
            if (status == "FAIL")
            {
                throw new AdbException(ReadString());
            }
            throw new AdbException("Unexpected answer from the adb server: " + status);
        }

        /// <summary>Reads a string prefixed by 4 hex digits of length.</summary>
        internal string ReadString()
        {
            int length = Convert.ToInt32(Encoding.ASCII.GetString(ReadExactly(4)), 16);
            return Encoding.UTF8.GetString(ReadExactly(length));
        }

        /// <summary>Switches this connection to the device (host:transport:SERIAL).</summary>
        internal void SetDevice(DeviceData device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            SendAdbRequest("host:transport:" + device.Serial);
            ReadAdbResponse();
        }

        internal byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = Stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new AdbException("The adb server closed the connection.");
                }
                offset += read;
            }
            return buffer;
        }

        public void Dispose()
        {
            client.Close();
        }
    }

    public static class DateTimeHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static long ToUnixEpoch(DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        internal static DateTime FromUnixEpoch(long seconds)
        {
            return Epoch.AddSeconds(seconds);
        }
    }
}

namespace SharpAdbClient.Exceptions
{
    /// <summary>A failure told by the adb server or the device; Message carries the FAIL text.</summary>
    public class AdbException : Exception
    {
        public AdbException(string message) : base(message)
        {
        }

        public AdbException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>pm install / pm uninstall did not answer Success; Message carries its output.</summary>
    public class PackageInstallationException : AdbException
    {
        public PackageInstallationException(string message) : base(message)
        {
        }
    }
}
