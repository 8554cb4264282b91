using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Wing.Model
{
    /// <summary>
    /// Published with all stores' farm sets after a store's farm set was updated.
    /// </summary>
    public class FarmsetsChangedEvent : CompositePresentationEvent<IList<Farmset>>
    {
    }
}
