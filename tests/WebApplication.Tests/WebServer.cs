using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Xml.Linq;

namespace WebApplication.Tests
{
    /// <summary>
    /// Serves a web application of the project on a free loopback port, as the README does: 196's
    /// serve.sh lays out a site folder from a web folder (Web.config, Global.asax, …) and a build
    /// output folder (by default 196's, in this test's configuration), points the routing
    /// section's hostBaseUrl at the port, and starts fastcgi-mono-server4 and nginx; Dispose stops
    /// both. Other test areas can compile this file in and pass their own web and bin folders.
    /// </summary>
    internal sealed class WebServer : IDisposable
    {
        public static readonly string RepositoryRoot = FindRepositoryRoot();
        public static readonly string WebApplicationProject = Directory.GetDirectories(RepositoryRoot, "196_*").Single();
        public static readonly string WebApplicationFolder = Path.Combine(WebApplicationProject, "web");
        public static readonly string WebApplicationBin = Bin("196");

        private readonly string serveScript = Path.Combine(WebApplicationFolder, "serve.sh");
        private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public WebServer(string webFolder = null, string binFolder = null, int port = 0, Action<WebServer> prepare = null)
        {
            Site = Path.Combine(Path.GetTempPath(), "webapp-" + Guid.NewGuid().ToString("N"));
            Port = port != 0 ? port : FreePort();
            BaseUrl = "http://127.0.0.1:" + Port;
            Run("layout", Site, binFolder ?? WebApplicationBin, webFolder ?? WebApplicationFolder);

            var webConfig = Path.Combine(Site, "Web.config");
            var document = XDocument.Load(webConfig);
            var routing = document.Descendants("routing").FirstOrDefault();
            if (routing != null)
            {
                routing.SetAttributeValue("hostBaseUrl", BaseUrl);
                document.Save(webConfig);
            }

            // The site as laid out, before it starts (and reads its Web.config).
            prepare?.Invoke(this);
            Run("start", Site, Port.ToString());
        }

        public string Site { get; private set; }

        public int Port { get; private set; }

        public string BaseUrl { get; private set; }

        public HttpResponseMessage Get(string path, string accept = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, BaseUrl + path);
            if (accept != null)
            {
                request.Headers.Add("Accept", accept);
            }
            return client.SendAsync(request).Result;
        }

        public void Dispose()
        {
            client.Dispose();
            Run("stop", Site);
            Directory.Delete(Site, true);
            Directory.Delete(Site + ".run", true);
        }

        private void Run(params string[] arguments)
        {
            var start = new ProcessStartInfo("bash", "\"" + serveScript + "\" " + string.Join(" ", arguments.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("serve.sh " + arguments[0] + " failed: " + error);
                }
            }
        }

        /// <summary>
        /// The build output of a numbered part, or of a stand-in ("stubs/Name"), in this test's configuration.
        /// </summary>
        internal static string Bin(string part)
        {
            return Path.Combine(part.StartsWith("stubs/") ? Path.Combine(RepositoryRoot, part) : Directory.GetDirectories(RepositoryRoot, part + "_*").Single(),
                "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48");
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string FindRepositoryRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "Obrotro.slnx")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }
    }
}
