using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations
{
    /// <summary>
    /// Provides an enumeration of LogonType values and their string equivalents.
    /// </summary>
    internal class LogonTypeGatewayKnowsEnumeration : EnumCollection<LogonType>
    {
        /// <summary>
        /// Keeps UserChoice only, as the inverse of the base collections that drop it.
        /// </summary>
        public LogonTypeGatewayKnowsEnumeration() : base(Resources.ResourceManager, "ENUM_")
        {
            // UserChoice being the only value we take from the default, we remove all else
            RemoveAll(elem => elem.OriginalValue != LogonType.UserChoice);
        }
    }
}
