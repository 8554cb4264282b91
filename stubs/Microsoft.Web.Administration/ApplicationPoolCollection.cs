// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ApplicationPoolCollection : ElementCollection<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement pools, ServerManager serverManager)
            : base(pools, "add", e => new ApplicationPool(e, serverManager))
        {
        }

        /// <summary>
        /// The pool of the name, or null.
        /// </summary>
        public ApplicationPool this[string name]
        {
            get { return this.FirstOrDefault(pool => string.Equals(pool.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public ApplicationPool Add(string name)
        {
            return AddElement(new XElement("add", new XAttribute("name", name)));
        }
    }
}
