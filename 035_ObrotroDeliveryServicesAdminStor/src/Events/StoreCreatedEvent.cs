using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.Model.Events
{
    /// <summary>
    /// Published when a store has been created; the payload is the store's summary.
    /// </summary>
    public class StoreCreatedEvent : CompositePresentationEvent<StoreSiteSummary>
    {
    }
}
