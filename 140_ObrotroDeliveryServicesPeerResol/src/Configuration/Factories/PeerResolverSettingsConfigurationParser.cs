/*
 * Finds the peer resolver section by path and returns the settings that the section builds from
 * its replication element. The path is fixed at construction. The default path
 * obrotro.deliveryservices/peerResolver is used when the given one is null or empty. The as-cast
 * turns a missing section and a section of another type into null, so both end in the same
 * ConfigurationErrorsException naming the path and the expected type.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Factories
{
    /// <summary>
    /// Reads the peer resolution service's settings from the hosting service's configuration file.
    /// </summary>
    public class PeerResolverSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/peerResolver";

        private readonly string sectionPath;

        public PeerResolverSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        public PeerResolverSettingsConfigurationParser(string sectionPath)
        {
            // For example, a parser built with "" reads the default path, not a section named by
            // an empty string.
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public IPeerResolverSettings CreatePeerResolverSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as PeerResolverSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format("The section {0} of type {1} is missing.", sectionPath, typeof(PeerResolverSection).FullName));
            }

            return section.PeerResolverSettings;
        }
    }
}
