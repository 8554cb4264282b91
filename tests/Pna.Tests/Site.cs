using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Xml.Modifier;
using Security.Tests;
using WebApplication.Tests;

namespace Pna.Tests
{
    /// <summary>
    /// A web application of the project served on loopback, laid out as the README's web table
    /// says: the named parts' web folders (Web.config, Global.asax, views, texts), the web features
    /// added to it as the framework adds them (each feature folder's template files copied in and
    /// its admin/web.merge.config merged into the Web.config), the values of the table's last
    /// column set in the laid-out Web.config (given the site's address), and bin/ made of the named
    /// parts' build output.
    /// </summary>
    internal sealed class Site : IDisposable
    {
        private readonly string web = NewFolder("site-web");
        private readonly string bin = NewFolder("site-bin");

        public Site(string[] webParts, string[] parts, string[] features = null, Func<string, string, string> configure = null, IDictionary<string, string> files = null)
        {
            try
            {
                foreach (string part in webParts)
                {
                    Copy(Path.Combine(Part(part), "web"), web);
                }
                foreach (string feature in (features ?? new string[0]).Select(f => Path.Combine(Part(f), "feature")))
                {
                    string template = Path.Combine(feature, "template");
                    if (Directory.Exists(template))
                    {
                        Copy(template, web);
                    }
                    XmlModifier.Process(Path.Combine(web, "Web.config"), Path.Combine(feature, "admin", "web.merge.config"));
                }
                foreach (var file in files ?? new Dictionary<string, string>())
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(web, file.Key)));
                    File.WriteAllText(Path.Combine(web, file.Key), file.Value);
                }
                foreach (string part in parts)
                {
                    Copy(WebServer.Bin(part), bin);
                }
                // The values are set in the laid-out site, where its address is known.
                Server = new WebServer(web, bin, 0, server =>
                {
                    string config = Path.Combine(server.Site, "Web.config");
                    if (configure != null)
                    {
                        File.WriteAllText(config, configure(File.ReadAllText(config), server.BaseUrl));
                    }
                });
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public WebServer Server { get; private set; }

        /// <summary>
        /// The top folder of a numbered part.
        /// </summary>
        public static string Part(string number)
        {
            return Directory.GetDirectories(WebServer.RepositoryRoot, number + "_*").Single();
        }

        /// <summary>
        /// The values set where the store (104) is laid out at url: the farm at farmPort for both of
        /// its farms, the token certificate, a logoff ticket key, and a subscription store that does
        /// not answer.
        /// </summary>
        public static string Store(string config, string url, int farmPort)
        {
            return config.Replace("FARM1", "127.0.0.1:" + farmPort).Replace("FARM2", "127.0.0.1:" + farmPort).Replace("THUMBPRINT", MachineCertificate.Thumbprint)
                .Replace("LOGOFFTICKETKEY", Guid.NewGuid().ToString("N")).Replace("http://127.0.0.1:8081", url).Replace("127.0.0.1:9010", "127.0.0.1:" + WebServer.FreePort());
        }

        public void Dispose()
        {
            Server?.Dispose();
            Directory.Delete(web, true);
            Directory.Delete(bin, true);
        }

        private static string NewFolder(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
