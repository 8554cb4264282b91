using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Services.Tests;
using WebApplication.Tests;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// A service as its part ships it: the part's service exe (by default the service hosting exe)
    /// with the part's configuration under mono-service, on a free loopback port, with the test's
    /// users file.
    /// </summary>
    internal sealed class DelegatedServer : IDisposable
    {
        private const string Host = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        private readonly string lockFile;

        /// <summary>
        /// configure runs after the ports are rewritten and before the service starts, so it sees
        /// and can change the final configuration.
        /// </summary>
        public DelegatedServer(string part, string log, string exe = Host, Action<string> configure = null)
        {
            Folder = Parts.Copy(part);
            Port = WebServer.FreePort();
            var configuration = Path.Combine(Folder, exe + ".config");
            Parts.SetPorts(configuration, old => Port);
            if (configure != null)
            {
                configure(configuration);
            }

            lockFile = Path.Combine(Folder, "service.lock");
            // -l names the lock file that MonoService.Stop uses later; -d sets the service's
            // working folder.
            var start = new ProcessStartInfo("mono-service", string.Format("-l:\"{0}\" -d:\"{1}\" \"{2}\"", lockFile, Folder, Path.Combine(Folder, exe)))
            {
                UseShellExecute = false,
                WorkingDirectory = Folder
            };
            // The server reads the test's users from the file named in this variable.
            start.EnvironmentVariables["WINDOWS_DOMAIN_USERS"] = Path.Combine(Folder, "users");
            using (var process = Process.Start(start))
            {
                // mono-service returns once the service runs in the background; readiness is
                // awaited below.
                process.WaitForExit();
            }

            // Polls up to 100 × 100 ms = 10 s for the endpoint. On timeout it goes on without
            // error, leaving the first client call to fail.
            for (var i = 0; i < 100 && !Log(log).Contains("opened endpoint"); i++)
            {
                Thread.Sleep(100);
            }
        }

        public string Folder { get; private set; }

        public int Port { get; private set; }

        public string Log(string name)
        {
            var file = Path.Combine(Folder, name);
            // A log not yet written reads as empty, so the poll keeps waiting instead of throwing.
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        public void Dispose()
        {
            // The service is stopped before its folder is deleted.
            MonoService.Stop(lockFile);
            Parts.Delete(Folder);
        }
    }
}
