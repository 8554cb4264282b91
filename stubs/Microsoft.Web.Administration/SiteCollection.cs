// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class SiteCollection : ElementCollection<Site>
    {
        internal SiteCollection(XElement sites)
            : base(sites, "site", e => new Site(e))
        {
        }
    }
}
