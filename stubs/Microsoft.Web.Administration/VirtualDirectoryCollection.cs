// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class VirtualDirectoryCollection : ElementCollection<VirtualDirectory>
    {
        internal VirtualDirectoryCollection(XElement application)
            : base(application, "virtualDirectory", e => new VirtualDirectory(e))
        {
        }

        public VirtualDirectory Add(string path, string physicalPath)
        {
            return AddElement(new XElement("virtualDirectory", new XAttribute("path", path), new XAttribute("physicalPath", physicalPath)));
        }
    }
}
