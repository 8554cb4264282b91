// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An application of a site at a virtual path, run by an application pool.
    /// </summary>
    public class Application : ConfigurationElement
    {
        internal Application(XElement element)
            : base(element)
        {
        }

        public string Path
        {
            get { return Get("path", "/"); }
        }

        public string ApplicationPoolName
        {
            get { return Get("applicationPool", null); }
            set { SetAttributeValue("applicationPool", value); }
        }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(Element); }
        }
    }
}
