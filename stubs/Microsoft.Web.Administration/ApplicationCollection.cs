// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ApplicationCollection : ElementCollection<Application>
    {
        internal ApplicationCollection(XElement site)
            : base(site, "application", e => new Application(e))
        {
        }

        /// <summary>
        /// Adds an application at the path, with its root virtual directory on the physical path.
        /// </summary>
        public Application Add(string path, string physicalPath)
        {
            Application application = AddElement(new XElement("application", new XAttribute("path", path)));
            application.VirtualDirectories.Add("/", physicalPath);
            return application;
        }
    }
}
