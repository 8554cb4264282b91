// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A collection in a configuration section, such as the files of the default documents.
    /// </summary>
    public class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        internal ConfigurationElementCollection(XElement element)
            : base(element)
        {
        }

        public int Count
        {
            get { return Element.Elements().Count(); }
        }

        public void Clear()
        {
            Element.RemoveNodes();
        }

        /// <summary>
        /// A new element, not yet in the collection.
        /// </summary>
        public ConfigurationElement CreateElement(string elementName)
        {
            return new ConfigurationElement(new XElement(elementName));
        }

        public void Add(ConfigurationElement element)
        {
            Element.Add(element.Element);
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            return Element.Elements().Select(e => new ConfigurationElement(e)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
