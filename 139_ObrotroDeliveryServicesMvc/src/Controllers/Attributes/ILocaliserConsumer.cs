/*
 * Defines a contract for types that expose an ILocaliser that outside code can both read and
 * assign.
 */
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Attributes {
    public interface ILocaliserConsumer
    {
        ILocaliser Localiser
        {
            get;
            set;
        }
    }
}
