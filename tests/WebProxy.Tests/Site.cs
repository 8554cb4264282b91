using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebApplication.Tests;

namespace WebProxy.Tests
{
    /// <summary>
    /// A web application of the project (its part's web folder, this test's bin folder) served on
    /// a loopback port chosen beforehand, so the urls of the services it talks to can be written
    /// into its Web.config: each pair replaces text of the shipped files, and configure may add to
    /// the Web.config what the deployment adds (features, sections).
    /// </summary>
    internal sealed class Site : IDisposable
    {
        private readonly string webFolder = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
        private readonly WebServer server;

        public Site(string part, int port, IDictionary<string, string> replacements = null, Action<string> configure = null)
        {
            var source = Path.Combine(Directory.GetDirectories(WebServer.RepositoryRoot, part + "_*").Single(), "web");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(webFolder, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                var text = File.ReadAllText(file);
                foreach (var pair in replacements ?? new Dictionary<string, string>())
                {
                    text = text.Replace(pair.Key, pair.Value);
                }
                File.WriteAllText(target, text);
            }
            if (configure != null)
            {
                configure(Path.Combine(webFolder, "Web.config"));
            }
            server = new WebServer(webFolder, AppDomain.CurrentDomain.BaseDirectory, port);
        }

        public static int FreePort()
        {
            return WebServer.FreePort();
        }

        public string BaseUrl { get { return server.BaseUrl; } }

        public string Folder { get { return server.Site; } }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(webFolder, true);
        }
    }
}
