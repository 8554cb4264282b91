/*
 * Builds the smart card fallback choices: the base class removes UserChoice, and this class
 * removes None and moves Prompt to the front.
 */
using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations
{
    /// <summary>
    /// Provides an enumeration of LogonType values and their string equivalents.
    /// </summary>
    public class SmartCardFallbackEnumeration : LogonTypeEnumerationBase
    {
        public SmartCardFallbackEnumeration()
        {
            Remove(Find(elem => elem.OriginalValue == LogonType.None));

            var prompEnum = Find(elem => elem.OriginalValue == LogonType.Prompt);
            Remove(prompEnum);
            // Removing Prompt and reinserting it at index 0 lists it first, while the other
            // entries keep their base order.
            Insert(0, prompEnum);
        }
    }
}
