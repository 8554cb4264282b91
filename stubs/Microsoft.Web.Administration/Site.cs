// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A web site: its id, name, bindings and applications.
    /// </summary>
    public class Site : ConfigurationElement
    {
        internal Site(XElement element)
            : base(element)
        {
        }

        public long Id
        {
            get { return long.Parse(Get("id", "0"), CultureInfo.InvariantCulture); }
        }

        public string Name
        {
            get { return Get("name", null); }
        }

        public bool ServerAutoStart
        {
            get { return bool.Parse(Get("serverAutoStart", "true")); }
            set { SetAttributeValue("serverAutoStart", value); }
        }

        public ObjectState State
        {
            get { return (ObjectState)Enum.Parse(typeof(ObjectState), Get("state", "Started")); }
        }

        public BindingCollection Bindings
        {
            get { return new BindingCollection(Element); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element); }
        }
    }
}
