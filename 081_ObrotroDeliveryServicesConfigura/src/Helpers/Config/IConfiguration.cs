/*
 * Abstraction over a configuration object: its top-level sections and section groups, lookup of
 * either by name, and saving of changes.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config
{
    public interface IConfiguration
    {
        ConfigurationSectionCollection Sections {get; }
        ConfigurationSectionGroupCollection SectionGroups { get; }
        ConfigurationSection GetSection(string sectionName);
        ConfigurationSectionGroup GetSectionGroup(string sectionGroupName);
        void Save();
        
    }
}
