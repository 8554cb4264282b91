// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// A section of the configuration (e.g. system.webServer/defaultDocument) at one location path.
    /// </summary>
    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element)
            : base(element)
        {
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            XElement collection = Element.Elements("collection").FirstOrDefault(c => (string)c.Attribute("name") == collectionName);
            if (collection == null)
            {
                collection = new XElement("collection", new XAttribute("name", collectionName));
                Element.Add(collection);
            }
            return new ConfigurationElementCollection(collection);
        }
    }
}
