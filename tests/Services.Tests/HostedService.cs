using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

namespace Services.Tests
{
    /// <summary>
    /// Runs one of the service executables under mono-service, from a copy of the test's bin folder
    /// with the executable's shipped configuration pointed at a free loopback port, and stops it.
    /// </summary>
    internal sealed class HostedService : IDisposable
    {
        private readonly string lockFile;

        public HostedService(string exe, string configuration = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }

            var configFile = Path.Combine(Folder, exe + ".config");
            var text = configuration ?? File.ReadAllText(configFile);
            // Every endpoint of the shipped configuration gets a port of its own.
            text = Regex.Replace(text, @"127\.0\.0\.1:\d+", match => "127.0.0.1:" + FreePort());
            File.WriteAllText(configFile, text);
            Configuration = text;

            lockFile = Path.Combine(Folder, "service.lock");
            var start = new ProcessStartInfo("mono-service", string.Format("-l:\"{0}\" -d:\"{1}\" \"{2}\"", lockFile, Folder, Path.Combine(Folder, exe)))
                        {
                            UseShellExecute = false,
                            WorkingDirectory = Folder
                        };
            using (var process = Process.Start(start))
            {
                process.WaitForExit();
            }
        }

        public string Folder { get; private set; }

        public string Configuration { get; private set; }

        public string Log(string name)
        {
            var file = Path.Combine(Folder, name);
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        /// <summary>
        /// Waits until the log holds the text, as a started service writes it.
        /// </summary>
        public bool WaitForLog(string name, string text)
        {
            for (var i = 0; i < 100; i++)
            {
                if (Log(name).Contains(text))
                {
                    return true;
                }

                Thread.Sleep(100);
            }

            return false;
        }

        public Uri Endpoint(string path)
        {
            return new Uri(Regex.Match(Configuration, @"net\.tcp://127\.0\.0\.1:\d+" + Regex.Escape(path)).Value);
        }

        public void Dispose()
        {
            int pid;
            if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid))
            {
                try
                {
                    // mono-service stops the service (OnStop) on SIGTERM.
                    var process = Process.GetProcessById(pid);
                    Process.Start("kill", pid.ToString()).WaitForExit();
                    if (!process.WaitForExit(10000))
                    {
                        process.Kill();
                    }
                }
                catch (ArgumentException)
                {
                    // Already ended.
                }
            }

            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
