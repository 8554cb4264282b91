/*
 * Looks up the synchroniser's section by path and returns it typed as
 * SubscriptionsSynchroniserSettings, which is itself the ConfigurationSection. A missing section,
 * or one of another type, raises ConfigurationErrorsException.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories
{
    /// <summary>
    /// Reads the subscriptions synchroniser's settings from the configuration.
    /// </summary>
    public class SubscriptionsSynchroniserSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionsSynchronisation";

        private readonly string sectionPath;

        public SubscriptionsSynchroniserSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        public SubscriptionsSynchroniserSettingsConfigurationParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public SubscriptionsSynchroniserSettings CreateSubscriptionsSynchroniserSettings()
        {
            // The as cast yields null both for a missing section and for a section of a different
            // type.
            var section = ConfigurationUtil.GetSection(sectionPath) as SubscriptionsSynchroniserSettings;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format("The section {0} of type {1} is missing.", sectionPath, typeof(SubscriptionsSynchroniserSettings).FullName));
            }

            // Returned as is, unlike the stores parser, which wraps part of its section in a new
            // settings object.
            return section;
        }
    }
}
