/*
 * Read-only contract for the client's settings: whether the synchroniser client is enabled and
 * which endpoint it calls.
 */
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data
{
    public interface ISubscriptionsSynchroniserClientSettings
    {
        bool Enabled
        {
            get;
        }

        IClientEndpoint Endpoint
        {
            get;
        }
    }
}
