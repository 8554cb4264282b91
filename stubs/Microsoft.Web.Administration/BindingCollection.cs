// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class BindingCollection : ElementCollection<Binding>
    {
        internal BindingCollection(XElement site)
            : base(site, "binding", e => new Binding(e))
        {
        }
    }
}
