/*
 * Read-only view of the client settings: whether the client is enabled and which endpoint it
 * calls.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    public interface ISubscriptionsStoreClientSettings
    {
        bool Enabled { get; }
        
        IClientEndpoint Endpoint { get; }
    }
}
