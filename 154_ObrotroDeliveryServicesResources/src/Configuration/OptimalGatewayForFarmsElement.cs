/*
 * Pairs one gateway with the required list of farm names it serves. The gateway is a nested
 * <optimalGateway> element with the same attributes as a gateway entry. A direct access flag
 * defaults to false.
 */
using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// The optimal gateway for a set of farms; a gateway named "_" means the farms have none.
    /// </summary>
    public class OptimalGatewayForFarmsElement : ConfigurationElement
    {
        private const string OptimalGatewayElement = "optimalGateway";
        private const string FarmsElement = "farms";
        private const string EnabledOnDirectAccessAttribute = "enabledOnDirectAccess";

        /// <summary>
        /// Because this element is required, a missing &lt;optimalGateway&gt; element fails when
        /// the configuration loads.
        /// </summary>
        [ConfigurationProperty(OptimalGatewayElement, IsRequired = true)]
        public GatewayElement OptimalGateway
        {
            get { return this[OptimalGatewayElement] as GatewayElement; }
        }

        [ConfigurationProperty(FarmsElement, IsRequired = true)]
        public ValueElementCollection Farms
        {
            get { return this[FarmsElement] as ValueElementCollection; }
        }

        [ConfigurationProperty(EnabledOnDirectAccessAttribute, IsRequired = false, DefaultValue = false)]
        public bool EnabledOnDirectAccess
        {
            get { return (bool)this[EnabledOnDirectAccessAttribute]; }
            set { this[EnabledOnDirectAccessAttribute] = value; }
        }
    }
}
