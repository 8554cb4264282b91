using Obrotro.DeliveryServices.Admin.Roaming.Gateways.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Enumerations
{
    /// <summary>
    /// Provides an enumeration of DeploymentMode values and their string equivalents.
    /// </summary>
    internal class DeploymentModeEnumeration : EnumCollection<DeploymentMode>
    {
        /// <summary>
        /// Instantiates a new collection of DeploymentMode and their string equivalents.
        /// </summary>
        public DeploymentModeEnumeration() : base(Resources.ResourceManager, "ENUM_") { }
    }
}
