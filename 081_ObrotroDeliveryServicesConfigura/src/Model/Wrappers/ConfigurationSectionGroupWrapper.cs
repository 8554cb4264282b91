/*
 * Exposes a ConfigurationSectionGroup as a container whose children are its nested section groups
 * followed by its sections. Lookup compares names case-insensitively and checks groups before
 * sections, so a group hides a section of the same name. Child wrappers come from
 * ItemWrapperFactory. Adding, removing and replacing children, as well as setting or clearing
 * properties, all throw NotSupportedException, which leaves the group itself unmodifiable through
 * this wrapper.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers.Config;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationSectionGroupWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationSectionGroupWrapper(ConfigurationSectionGroup configurationSectionGroup, string name)
            : base(name)
        {
            ConfigurationSectionGroup = configurationSectionGroup;
        }

        public ConfigurationSectionGroup ConfigurationSectionGroup { get; private set; }

        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        public void Remove(string name)
        {
            throw new NotSupportedException("Can not remove from Configuration Element Collection");
        }

        public bool HasChildItems()
        {
            // Either nested groups or sections count as children, so a group holding only sections
            // still reports children.
            return ConfigurationSectionGroup.SectionGroups.Count > 0 || ConfigurationSectionGroup.Sections.Count > 0;
        }

        public void AddNewItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Section groups are searched first, so if a group and a section share a name, the group
        /// is returned.
        /// </summary>
        public IItemWrapper GetChildObject(string name)
        {
            ConfigurationSectionGroupCollection sectionGroups = ConfigurationSectionGroup.SectionGroups;
            foreach (ConfigurationSectionGroup sectionGroup in sectionGroups)
            {
                if (sectionGroup.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return ItemWrapperFactory.Create(sectionGroup, sectionGroup.Name);
            }

            ConfigurationSectionCollection sections = ConfigurationSectionGroup.Sections;
            foreach (ConfigurationSection section in sections)
            {
                // Sections are matched on SectionInformation.Name, which is the section's name
                // within its group.
                if (section.SectionInformation.Name.Equals(name, StringComparison.OrdinalIgnoreCase))                
                    return ItemWrapperFactory.Create(section, section.SectionInformation.Name);                
            }

            return null;
        }

        public override object GetItem()
        {
            return ConfigurationSectionGroup;
        }

        public void SetItem(string name, object value)
        {
            throw new NotSupportedException();
        }
        #endregion IItemWrapper Members

        /// <summary>
        /// Properties typed as subclasses of ConfigurationSectionGroup or ConfigurationSection
        /// count as children; the base types themselves do not.
        /// </summary>
        protected override bool IsChildItem(PropertyInfo propertyInfo)
        {
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationSectionGroup)))
                return true;

            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationSection)))
                return true;

            return false;
             
        }

        
        /// <summary>
        /// Groups are listed before sections, the same order GetChildObject searches.
        /// </summary>
        public override List<IItemWrapper> GetChildren()
        {
            List<IItemWrapper> results = new List<IItemWrapper>();
            ConfigurationSectionGroupCollection sectionGroups = ConfigurationSectionGroup.SectionGroups;
            foreach (ConfigurationSectionGroup sectionGroup in sectionGroups)
            {
                results.Add(ItemWrapperFactory.Create(sectionGroup, sectionGroup.Name));
            }

            ConfigurationSectionCollection sections = ConfigurationSectionGroup.Sections;
            foreach (ConfigurationSection section in sections)
            {
                results.Add(ItemWrapperFactory.Create(section, section.SectionInformation.Name));
            }
            return results;
        }

        /// <summary>
        /// Property writes on a group are refused outright, so only its sections and elements can
        /// be edited.
        /// </summary>
        public override void SetPSProperty(string propertyName, object propertyValue)
        {
            throw new NotSupportedException();
        }

        public override void ClearPSProperty(string propertyName)
        {
            throw new NotSupportedException();
        }
    }
}
