/*
 * Plain mutable settings object that the config section fills from configuration; when no section
 * is found, the parser returns a fresh instance with Enabled false and a null Endpoint.
 */
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data
{
    public class SubscriptionsSynchroniserClientSettingsBase : ISubscriptionsSynchroniserClientSettings
    {
        public bool Enabled
        {
            get;
            set;
        }

        public IClientEndpoint Endpoint
        {
            get;
            set;
        }
    }
}
