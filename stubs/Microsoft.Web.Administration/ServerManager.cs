// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
// A new state (no file yet) is that of a fresh IIS: the site "Default Web Site" (id 1, http on port
// 80) whose root application runs in "DefaultAppPool" on the folder wwwroot beside the file.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Reads the IIS configuration when made; CommitChanges writes the changes back.
    /// </summary>
    public class ServerManager : IDisposable
    {
        public const string RootVariable = "IIS_ROOT";

        private readonly XDocument document;

        public ServerManager()
        {
            document = File.Exists(FilePath) ? XDocument.Load(FilePath) : NewConfiguration();
        }

        public static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable(RootVariable);
                return string.IsNullOrEmpty(root)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IIS")
                    : root;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Root, "applicationHost.xml"); }
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(document.Root.Element("sites")); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(document.Root.Element("applicationPools"), this); }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(document.Root.Element("locations"));
        }

        public void CommitChanges()
        {
            Save(document);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Writes a pool's run state straight to the file, leaving other uncommitted changes aside.
        /// </summary>
        internal void SaveState(string poolName, ObjectState state)
        {
            XDocument saved = File.Exists(FilePath) ? XDocument.Load(FilePath) : NewConfiguration();
            XElement pool = saved.Root.Element("applicationPools").Elements("add")
                .FirstOrDefault(p => string.Equals((string)p.Attribute("name"), poolName, StringComparison.OrdinalIgnoreCase));
            if (pool != null)
            {
                pool.SetAttributeValue("state", state.ToString());
                Save(saved);
            }
        }

        private static void Save(XDocument configuration)
        {
            Directory.CreateDirectory(Root);
            configuration.Save(FilePath);
        }

        private static XDocument NewConfiguration()
        {
            string wwwroot = Path.Combine(Root, "wwwroot");
            return new XDocument(
                new XElement("applicationHost",
                    new XElement("applicationPools",
                        new XElement("add", new XAttribute("name", "DefaultAppPool"), new XAttribute("managedRuntimeVersion", "v4.0"))),
                    new XElement("sites",
                        new XElement("site", new XAttribute("id", 1), new XAttribute("name", "Default Web Site"),
                            new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:80:")),
                            new XElement("application", new XAttribute("path", "/"), new XAttribute("applicationPool", "DefaultAppPool"),
                                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", wwwroot))))),
                    new XElement("locations")));
        }
    }
}
