// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A virtual directory of an application: a path below the application on a physical folder.
    /// </summary>
    public class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(XElement element)
            : base(element)
        {
        }

        public string Path
        {
            get { return Get("path", "/"); }
        }

        public string PhysicalPath
        {
            get { return Get("physicalPath", null); }
            set { SetAttributeValue("physicalPath", value); }
        }
    }
}
