using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Logging.Interfaces;
using System;
using System.Linq;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    /// <summary>
    /// This class is the client to the GallaVik web service.
    /// The GallaVik web service allows for communication with the Access Gateway.
    /// </summary>
    public class GallaVikWebService : IGallaVikWebService
    {
        public GallaVikWebService(AccessGateway gatewaySettings)
        {
            if (gatewaySettings == null)
            {
                throw new ArgumentNullException("gatewaySettings");
            }

            Gateway = gatewaySettings;
        }

        /// <summary>
        /// Gets the <see cref="AccessGateway"/> associated with this web service.
        /// </summary>
        public AccessGateway Gateway { get; private set; }

        /// <summary>
        /// Calls the AG (Access Gateway) web service endpoints associated with this client
        /// instance, skipping endpoints that recently failed, until one of them answers.
        /// </summary>
        /// <param name="sessionId">The session id to login with</param>
        /// <param name="username">The username to logon with</param>
        /// <param name="domain">The domain the user who is logging on is to be authenticated against</param>
        /// <returns>An <see cref="AccessInfo"/> object</returns>
        public AccessInfo GetAccessInfo(string sessionId, string username, string domain)
        {
            // The counter scope covers every endpoint attempt, so one counted callback may span
            // several endpoints.
            using (new AGCallbackCounter())
            {
                IAGClientFactory agClientFactory = ServiceLocation.GetInstance<IAGClientFactory>();
                // Endpoints in their back-off window are skipped. For example, if one failed at
                // 10:00 with a five-minute ignore duration, it is next tried at 10:05. If all are
                // skipped, the method returns null.
                foreach (WebServiceEndpoint endpoint in Gateway.WebServices.Where(endpoint => SystemTime.Now >= endpoint.NextUsageTime))
                {
                    try
                    {
                        IAGClient client = agClientFactory.GetClient(endpoint.WebServiceUri);
                        AccessInfo accessInfo = client.GetAccessInfo(sessionId, username, domain);

                        if(accessInfo != null)
                        {
                            accessInfo.GatewayName = Gateway.Identifier.Name;
                            accessInfo.GatewayAddress = Gateway.Identifier.Address == null ? null : Gateway.Identifier.Address.ToString();
                        }

                        // The first endpoint that answers wins, even with a null result; later
                        // endpoints are not tried.
                        return accessInfo;
                    }
                    catch (AGCommunicationException commsException)
                    {
                        // Only communication failures put an endpoint into back-off. Other
                        // exceptions, such as a non-zero status, leave the loop and reach the
                        // caller.
                        endpoint.NextUsageTime = SystemTime.Now + this.Gateway.WebServices.IgnoreFailedEndpointDuration;

                        LogHelper.AGFailed(commsException, endpoint);
                    }
                }
            }

            return null;
        }     
    }
}
