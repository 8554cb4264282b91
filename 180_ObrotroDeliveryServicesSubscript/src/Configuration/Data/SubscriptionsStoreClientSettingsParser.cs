/*
 * Loads the client settings from a named configuration section. It falls back to a default section
 * path when none is given, and to empty settings when the section is missing or is not of the
 * expected type.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data
{
    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class SubscriptionsStoreClientSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionsStoreClient";
        private readonly string sectionPath;

        public SubscriptionsStoreClientSettingsParser(string sectionPath)
        {
            // A null or empty path is replaced by the default, so this constructor and the
            // parameterless one behave alike.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public SubscriptionsStoreClientSettingsParser() : this(DefaultSectionPath) {}

        public ISubscriptionsStoreClientSettings CreateClientSettings()
        {
            object document = ConfigurationUtil.GetSection(this.sectionPath);
            var section = document as SubscriptionsStoreClientConfigSection;

            // A missing or mismatched section yields settings with Enabled false and a null
            // Endpoint rather than an exception.
            return (section == null) ? new SubscriptionsStoreClientSettingsBase()
                                     : section.SubscriptionsStoreClientSettings;
        }
    }
}
