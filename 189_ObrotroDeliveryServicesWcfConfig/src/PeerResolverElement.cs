/*
 * Reads the peer resolver part of a configuration: a mode attribute and an optional clientEndpoint
 * child. Each read of ResolverSettings builds a new ResolverSettingsBase from those two values.
 */
using System.Configuration;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// How a peer mesh finds its peers: &lt;resolver mode="Custom"&gt;&lt;clientEndpoint uri="…"/&gt;&lt;/resolver&gt;
    /// names the peer resolution service; any other mode uses PNRP.
    /// </summary>
    public class PeerResolverElement : ConfigurationElement
    {
        private const string ModePropertyName = "mode";

        private const string ClientEndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// With no mode attribute, Mode reads as Auto.
        /// </summary>
        [ConfigurationProperty(ModePropertyName, IsRequired = false, DefaultValue = PeerResolverMode.Auto)]
        public PeerResolverMode Mode
        {
            get { return (PeerResolverMode)this[ModePropertyName]; }
            set { this[ModePropertyName] = value; }
        }

        [ConfigurationProperty(ClientEndpointPropertyName, IsRequired = false)]
        public ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[ClientEndpointPropertyName]; }
        }

        public IResolverSettings ResolverSettings
        {
            get
            {
                // The configuration system returns an empty ClientEndpointElement even when the
                // child is omitted, so IsPresent decides. Only a <clientEndpoint> actually written
                // in the file passes its endpoint; otherwise ClientEndpoint is null.
                return new ResolverSettingsBase
                       {
                           Mode = Mode,
                           ClientEndpoint = ClientEndpoint.ElementInformation.IsPresent ? ClientEndpoint.ClientEndpoint : null
                       };
            }
        }
    }
}
