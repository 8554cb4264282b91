using System;
using System.Web;
using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
using WebService = Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
namespace Obrotro.DeliveryServices.Authentication.GallaVik
{
    /// <summary>
    /// This creates a GallaVikProvider
    /// </summary>
    public class GallaVikProvider : IGallaVikProvider
    {
        #region Instance Fields

        /// <summary>
        /// Represents the gateway mapper
        /// </summary>
        private readonly IGatewayMapper GatewayMapper;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GallaVikProvider class.
        /// </summary>
        /// <param name="gatewayMapper">Represents the gateway mapper</param>
        public GallaVikProvider(IGatewayMapper gatewayMapper)
        {
            if (gatewayMapper == null)
            {
                throw new ArgumentNullException("gatewayMapper");
            }

            this.GatewayMapper = gatewayMapper;
        }

        #endregion Constructors

        #region Implementation of IResourceProvider

        /// <summary>
        /// Creates a new GallaVikWebService.
        /// </summary>
        /// <returns>the created GallaVikWebService</returns>
        public IGallaVikWebService CreateInstance(HttpRequestBase request)
        {
            try
            {
                // A null gateway or an untrusted one both yield a null service, so callers must
                // treat null as "not from a known gateway".
                WebService.AccessGateway accessGateway = this.GatewayMapper.FindGateway(request);
                return accessGateway != null ? new GallaVikWebService(accessGateway) : null;
            }
            catch (GatewayNotTrustedException)
            {
                return null;
            }
        }

        #endregion Implementation of IResourceProvider
    }
}
