/*
 * Flattens a configuration into every section it contains, walking nested section groups
 * recursively. Each overload enumerates its collection by key name and fetches each entry through
 * the indexer. A section whose lookup throws NotImplementedException is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public static class ConfigurationExtensions
    {
        public static IEnumerable<ConfigurationSection> FindAllSections(this System.Configuration.Configuration configuration)
        {
            // Sections inside groups come first, then top-level sections. The sequence is lazy, so
            // sections are only fetched when it is enumerated.
            return FindAllSections(configuration.SectionGroups).Concat(FindAllSections(configuration.Sections));
        }

        public static IEnumerable<ConfigurationSection> FindAllSections(this ConfigurationSectionCollection sections)
        {
            // GetSection returns null for a skipped section, and this filter keeps those nulls
            // from ever reaching callers.
            return sections.Keys.Cast<string>().Select(name => GetSection(sections, name)).Where(section => section != null);
        }

        /// <summary>
        /// Null for a section that the runtime does not implement (Mono's system.net/requestCaching).
        /// </summary>
        private static ConfigurationSection GetSection(ConfigurationSectionCollection sections, string name)
        {
            try
            {
                return sections[name];
            }
            catch (NotImplementedException ex)
            {
                Trace.TraceWarning("Configuration section '{0}' is not implemented here: {1}", name, ex.Message);
                return null;
            }
        }

        public static IEnumerable<ConfigurationSection> FindAllSections(this ConfigurationSectionGroupCollection groups)
        {
            // Mono enumerates a group collection as its names, so each group is fetched by name.
            return groups.Keys.Cast<string>().Select(name => groups[name]).SelectMany(FindAllSections);
        }

        private static IEnumerable<ConfigurationSection> FindAllSections(this ConfigurationSectionGroup csg)
        {
            // Within a group, its own sections come before those of its nested groups, and the
            // recursion goes to any depth.
            return FindAllSections(csg.Sections).Concat(FindAllSections(csg.SectionGroups));
        }
    }
}
