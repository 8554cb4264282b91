// Stand-in: IIS configuration as Microsoft.Web.Administration names it (only the members the code
// calls). The state lives in one XML file, applicationHost.xml, in the folder that IIS_ROOT names.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// The sections of applicationHost, each kept under the location path it was asked for
    /// ("Site name/virtual path").
    /// </summary>
    public class Configuration
    {
        private readonly XElement locations;

        internal Configuration(XElement locations)
        {
            this.locations = locations;
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XElement location = locations.Elements("location").FirstOrDefault(l => string.Equals((string)l.Attribute("path"), locationPath, StringComparison.OrdinalIgnoreCase));
            if (location == null)
            {
                location = new XElement("location", new XAttribute("path", locationPath));
                locations.Add(location);
            }
            XElement section = location.Elements("section").FirstOrDefault(s => (string)s.Attribute("name") == sectionPath);
            if (section == null)
            {
                section = new XElement("section", new XAttribute("name", sectionPath));
                location.Add(section);
            }
            return new ConfigurationSection(section);
        }

        public string[] GetLocationPaths()
        {
            return locations.Elements("location").Select(l => (string)l.Attribute("path")).ToArray();
        }

        public void RemoveLocationPath(string locationPath)
        {
            locations.Elements("location").Where(l => string.Equals((string)l.Attribute("path"), locationPath, StringComparison.OrdinalIgnoreCase)).Remove();
        }
    }
}
