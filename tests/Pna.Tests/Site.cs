using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Xml.Modifier;
using WebApplication.Tests;

namespace Pna.Tests
{
    /// <summary>
    /// A web application of the project served on loopback: a web folder (its Web.config,
    /// Global.asax and views), the web features added to it as the framework adds them (each
    /// feature folder's template files copied in and its admin/web.merge.config merged into the
    /// Web.config), values set where the site is laid out (given the site's address), and bin/ made of the named parts' build
    /// output.
    /// </summary>
    internal sealed class Site : IDisposable
    {
        private readonly string web = NewFolder("site-web");
        private readonly string bin = NewFolder("site-bin");

        public Site(string webFolder, string[] parts, string[] features = null, Func<string, string, string> configure = null, IDictionary<string, string> files = null)
        {
            try
            {
                Copy(webFolder, web);
                foreach (string feature in features ?? new string[0])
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
                    Copy(Bin(part), bin);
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
        /// The build output of a numbered part, or of a stand-in ("stubs/Name").
        /// </summary>
        public static string Bin(string number)
        {
            return Path.Combine(number.StartsWith("stubs/") ? Path.Combine(WebServer.RepositoryRoot, number) : Part(number), "bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48");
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
