/*
 * Builds the factory that in turn creates subscriptions managers.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public interface ISubscriptionsManagerFactoryFactory
    {
        ISubscriptionsManagerFactory Create();
    }
}
