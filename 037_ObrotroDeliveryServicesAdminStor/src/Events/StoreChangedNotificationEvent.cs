/*
 * Composite event whose payload is the StoreSiteSummary of a changed store.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Events
{
    using Microsoft.Practices.Composite.Presentation.Events;
    using Model;

    public class StoreChangedNotificationEvent : CompositePresentationEvent<StoreSiteSummary>
    {
    }
}
