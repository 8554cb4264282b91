/*
 * Mutable holder of the client settings; it serves as the empty default and as the object built
 * from a configuration section.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    public class SubscriptionsStoreClientSettingsBase : ISubscriptionsStoreClientSettings
    {
        public bool Enabled { get; set; }
        
        public IClientEndpoint Endpoint { get; set; }
    }
}
