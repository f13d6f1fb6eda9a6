// Stand-in replacement for the SharpAdbClient library: device commands (shell extension, package manager).
using System.IO;
using System.Threading;
using SharpAdbClient.Exceptions;

namespace SharpAdbClient.DeviceCommands
{
    public static class DeviceExtensions
    {
        public static void ExecuteShellCommand(this AdbClient client, DeviceData device, string command, IShellOutputReceiver receiver)
        {
            client.ExecuteShellCommand(device, command, receiver);
        }
    }

    /// <summary>Installs and uninstalls packages with pm.</summary>
    public class PackageManager
    {
        private const string TempFolder = "/data/local/tmp/";

        private readonly AdbClient client;
        private readonly DeviceData device;

        public PackageManager(AdbClient client, DeviceData device)
        {
            this.client = client;
            this.device = device;
        }

        /// <summary>Pushes the APK to /data/local/tmp/NAME, runs pm install [-r] on it and removes it.
        /// Throws PackageInstallationException unless pm answers Success.</summary>
        public void InstallPackage(string packageFilePath, bool reinstall)
        {
            string remotePath = TempFolder + Path.GetFileName(packageFilePath);
            using (SyncService sync = new SyncService(new AdbSocket(client.EndPoint), device))
            using (FileStream stream = File.OpenRead(packageFilePath))
            {
                sync.Push(stream, remotePath, 644, File.GetLastWriteTime(packageFilePath), null, CancellationToken.None);
            }
            try
            {
                RunPm("pm install " + (reinstall ? "-r " : "") + remotePath);
            }
            finally
            {
                client.ExecuteShellCommand(device, "rm " + remotePath, null);
            }
        }

        /// <summary>Runs pm uninstall NAME; throws PackageInstallationException unless pm answers Success.</summary>
        public void UninstallPackage(string packageName)
        {
            RunPm("pm uninstall " + packageName);
        }

        private void RunPm(string command)
        {
            ConsoleOutputReceiver receiver = new ConsoleOutputReceiver();
            client.ExecuteShellCommand(device, command, receiver);
            string output = receiver.ToString();
            if (!output.Contains("Success"))
            {
                throw new PackageInstallationException(output.Trim());
            }
        }
    }
}
