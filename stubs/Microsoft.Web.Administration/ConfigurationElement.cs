// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// An element of the configuration: its attributes are read and written by name.
    /// </summary>
    public class ConfigurationElement
    {
        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; private set; }

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        public object GetAttributeValue(string attributeName)
        {
            XAttribute attribute = Element.Attribute(attributeName);
            return attribute == null ? null : attribute.Value;
        }

        public void SetAttributeValue(string attributeName, object value)
        {
            Element.SetAttributeValue(attributeName, value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        internal string Get(string attributeName, string defaultValue)
        {
            return (string)Element.Attribute(attributeName) ?? defaultValue;
        }
    }
}
