using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations
{
    /// <summary>
    /// Provides an enumeration of AccessGatewayVersion values and their string equivalents.
    /// </summary>
    internal class AccessGatewayVersionEnumeration : EnumCollection<AccessGatewayVersion>
    {
        /// <summary>
        /// Instantiates a new collection of access gateway versions and their string equivalents.
        /// </summary>
        public AccessGatewayVersionEnumeration() : base(Resources.ResourceManager, "ENUM_") { }
    }
}
