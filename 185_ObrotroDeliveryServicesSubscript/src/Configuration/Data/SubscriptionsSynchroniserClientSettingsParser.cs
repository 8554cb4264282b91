using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data
{
    /// <summary>
    /// Reads client settings from the configuration section at a given path, defaulting to the
    /// standard path.
    /// </summary>
    public class SubscriptionsSynchroniserClientSettingsParser
    {
        // The default XPath to the Subscriptions Synchronise client settings section config element.
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionsSynchroniserClient";
        private readonly string sectionPath;

        // Constructs a settings parser that reads its settings within the SubscriptionsSynchroniserClient element to
        // the default section path 'obrotro.deliveryservices/subscriptionsSynchroniserClient'
        public SubscriptionsSynchroniserClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        // Constructs a settings parser that reads its settings within the SubscriptionsSynchroniserClient element to the 
        // specified section section path.
        public SubscriptionsSynchroniserClientSettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default path rather than failing.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public ISubscriptionsSynchroniserClientSettings CreateClientSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as SubscriptionsSynchroniserClientConfigSection;

            // When the section is missing or of another type, a default settings object is
            // returned, with Enabled false and a null Endpoint.
            return section == null
                       ? new SubscriptionsSynchroniserClientSettingsBase()
                       : section.SubscriptionsSynchroniserClientSettings;
        }
    }
}
