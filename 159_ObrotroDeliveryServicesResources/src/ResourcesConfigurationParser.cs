/*
 * Reads the resources common configuration section to build a WebRequestWrapperFactory for one
 * named entry. The entry is found by name, and its WING configuration name is resolved against the
 * WING section. The settings and config file name from WingFactory are then combined with the
 * entry's user-site mappings. Each invalid step logs a warning and an event and throws
 * ConfigurationErrorsException, while an unknown entry name returns null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ResourcesConfigurationParser
    {
        private const string sectionName = "obrotro.deliveryservices/resourcesCommon";

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public WebRequestWrapperFactory CreateRequestWrapperFactory(string name)
        {
            var commonSection = GetConfigurationSection<ResourcesCommonConfigurationSectionHandler>(sectionName);

            // Matching is exact and case-sensitive, and the first entry with that name wins if
            // several share it.
            var resourcesWing = commonSection.ResourcesWingConfigurations.Entries().FirstOrDefault(resWing => resWing.Name.Equals(name));

            if (resourcesWing == null)
            {
                // Callers must handle null, because an unmatched name is not treated as a
                // configuration error here.
                return null;
            }

            // Because the entry was matched on Name, this is reached when the requested name was
            // itself empty.
            if (String.IsNullOrEmpty(resourcesWing.Name))
            {
                Tracer.WriteWarning("ResourcesWingElement with missing/empty name: {0}", resourcesWing.ElementDescription());
                ResourcesLogger.LogInvalidOrMissingConfigurationElementAttributeError(resourcesWing, "FarmName");
                throw new ConfigurationErrorsException("ResourcesCommonEntryBadName");
            }

            string wingConfigName = resourcesWing.WingConfigurationName;
            if (String.IsNullOrEmpty(wingConfigName))
            {
                Tracer.WriteWarning("ResourcesWingElement with missing/empty wing name: {0}", resourcesWing.ElementDescription());
                ResourcesLogger.LogInvalidOrMissingConfigurationElementAttributeError(resourcesWing, "WingConfigurationName");
                throw new ConfigurationErrorsException("ResourcesCommonEntryBadWingName");
            }

            var wingSection = new WingConfigurationParser().GetWingSectionElement();
            var wingConfig = wingSection.Configurations.Entries().FirstOrDefault(x => x.Name.Equals(wingConfigName));

            string configFileName;
            // GetSettings also returns the configuration file name through the out parameter, and
            // that name is passed on to the factory.
            var settings = WingFactory.GetSettings(wingConfig, out configFileName);
            // Null settings are reported as a missing or invalid WING instance under the WING
            // configuration name.
            if (settings == null)
            {
                Tracer.WriteWarning("ResourcesWingElement with reference to missing / invalid wing instance: {0}", resourcesWing.ElementDescription());
                ResourcesLogger.LogMissingWingManagerError(wingConfigName);
                throw new ConfigurationErrorsException("ResourcesCommonEntryWingInstanceNotFound");
            }

            IList<UserSiteMappingElement> userSiteMappingElements = resourcesWing.UserSiteMappingsElement.Entries();
            return new WebRequestWrapperFactory(settings, configFileName, userSiteMappingElements);
        }

        protected static T GetConfigurationSection<T>(string sectionName) where T : class
        {
            var section = ConfigurationUtil.GetSection(sectionName);
            // Because of as, an absent section and a section of another handler type both become
            // null and raise the same logged error.
            var configurationSection = section as T;

            if (configurationSection == null)
            {
                ResourcesLogger.LogInvalidOrMissingConfigurationSectionError(sectionName);
                throw new ConfigurationErrorsException(ResourcesLocaliser.InvalidOrMissingConfigurationSection(sectionName));
            }

            return configurationSection;
        }
    }
}
