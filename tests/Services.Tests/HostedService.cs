using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using WebApplication.Tests;

namespace Services.Tests
{
    /// <summary>
    /// Runs one of the service executables under mono-service, from a copy of the test's bin folder
    /// (or of a part's own bin folder) with the executable's shipped configuration pointed at free
    /// loopback ports (or in a cluster member's installation, with its signed PowerShell modules and
    /// its environment), and stops it.
    /// </summary>
    internal sealed class HostedService : IDisposable
    {
        private readonly string lockFile;

        private readonly bool owned;

        public HostedService(string exe, string configuration = null, string bin = null)
            : this(exe, null, configuration, bin)
        {
        }

        /// <summary>
        /// Runs the service on a member of a cluster: from its installation, at its address (its host
        /// name).
        /// </summary>
        public HostedService(string exe, Member member, string configuration = null, string bin = null)
        {
            string folder = member == null
                ? Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"))
                : member.ServiceFolder(exe);
            Folder = member == null ? folder : member.RealPath(folder);
            Copy(bin ?? AppDomain.CurrentDomain.BaseDirectory, Folder);

            var configFile = Path.Combine(Folder, exe + ".config");
            var text = configuration ?? File.ReadAllText(configFile);
            // Every endpoint of the shipped configuration gets a port of its own (a member's: the
            // cluster's port for it, at the member's address).
            text = Regex.Replace(text, @"127\.0\.0\.1:(\d+)", match => member == null
                ? "127.0.0.1:" + WebServer.FreePort()
                : member.HostName + ":" + member.Cluster.Port(int.Parse(match.Groups[1].Value)));
            File.WriteAllText(configFile, text);
            Configuration = text;
            owned = member == null;
            if (member != null)
            {
                // The signed copy of each module that the service's folder holds.
                foreach (var module in Directory.GetFiles(member.Cluster.Modules))
                {
                    var installed = Path.Combine(Folder, "Cmdlets", Path.GetFileName(module));
                    if (File.Exists(installed))
                    {
                        File.Copy(module, installed, true);
                    }
                }
            }

            lockFile = Path.Combine(Folder, "service.lock");
            var arguments = string.Format("-l:\"{0}\" -d:\"{1}\" \"{2}\"", Path.Combine(folder, "service.lock"), folder, Path.Combine(folder, exe));
            var start = member == null ? new ProcessStartInfo("mono-service", arguments) { UseShellExecute = false } : member.StartInfo("mono-service", arguments);
            start.WorkingDirectory = Folder;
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
            return new Uri(Regex.Match(Configuration, @"net\.tcp://[\d.]+:\d+" + Regex.Escape(path) + "\"").Value.TrimEnd('"'));
        }

        /// <summary>
        /// A WCF client's endpoint for a service's address, without port sharing.
        /// </summary>
        public static ClientEndpointBase ClientEndpoint(Uri uri, AuthenticationMode authenticationMode, int sendSeconds)
        {
            return new ClientEndpointBase
                   {
                       Uri = uri,
                       AuthenticationMode = authenticationMode,
                       PortSharingEnabled = false,
                       OpenTimeout = TimeSpan.FromSeconds(30),
                       CloseTimeout = TimeSpan.FromSeconds(10),
                       SendTimeout = TimeSpan.FromSeconds(sendSeconds)
                   };
        }

        public void Dispose()
        {
            MonoService.Stop(lockFile);

            try
            {
                if (owned)
                {
                    Directory.Delete(Folder, true);
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The bin folder with its Modules (the hosting stand-in's) and Cmdlets (the PowerShell
        /// modules) folders.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (var folder in new[] { "Modules", "Cmdlets" }.Select(name => Path.Combine(from, name)).Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    var target = Path.Combine(to, file.Substring(from.Length).TrimStart(Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
        }
    }
}
