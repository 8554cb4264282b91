using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Gathers every section of a configuration, including those nested in section groups at any
    /// depth.
    /// </summary>
    public static class ConfigurationExtensions
    {
        public static IEnumerable<ConfigurationSection> FindAllSections(this System.Configuration.Configuration configuration)
        {
            // Group sections come first, then top-level ones; a section is listed once per place
            // it appears.
            return FindAllSections(configuration.SectionGroups).Concat(FindAllSections(configuration.Sections));
        }

        public static IEnumerable<ConfigurationSection> FindAllSections(this ConfigurationSectionCollection sections)
        {
            return sections.Cast<ConfigurationSection>();
        }

        public static IEnumerable<ConfigurationSection> FindAllSections(this ConfigurationSectionGroupCollection groups)
        {
            return groups.Cast<ConfigurationSectionGroup>().SelectMany(FindAllSections);
        }

        private static IEnumerable<ConfigurationSection> FindAllSections(this ConfigurationSectionGroup csg)
        {
            // Recursion ends at groups that have no child groups.
            return FindAllSections(csg.Sections).Concat(FindAllSections(csg.SectionGroups));
        }
    }
}
