/*
 * Contract for creating subscriptions managers, each of which is IDisposable.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public interface ISubscriptionsManagerFactory 
    {
        ISubscriptionsManager Create();
    }
}
