/*
 * Holds the single endpoint from which the delegated authenticator builds its WCF proxy; the
 * config section fills it from configuration.
 */
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration
{
    public class DelegatedExplicitAuthenticationClientSettings
    {
        #region Properties

        public IClientEndpoint Endpoint
        { get; set; }

        #endregion
    }
}
