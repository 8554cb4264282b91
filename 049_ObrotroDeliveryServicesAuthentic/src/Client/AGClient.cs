using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using System;
using System.Globalization;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Properties;
using Obrotro.DeliveryServices.Authentication.GallaVik.AGAuthService;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    /// <summary>
    /// This is the client that talks to an Access Gateway web service to get access
    /// information for users of the Access Gateway and to log their sessions out.
    /// </summary>
    internal class AGClient : IAGClient
    {
        #region Construct

        /// <summary>
        /// Constructor for the client
        /// </summary>
        /// <param name="url">The url of the web service the client will use</param>
        public AGClient(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            // The URI is validated and normalised once here, so every call below reuses the same
            // absolute string rather than re-reading the Uri.
            WebServiceUrl = url.AbsoluteUri;
        }
        private readonly string WebServiceUrl;

        #endregion

        #region Implementation of IAGClient

        /// <summary>
        /// This function uses the Access Gateway Authentication web service to get
        /// the access information of a user's session
        /// </summary>
        /// <param name="sessionId">The session id to get the access information for</param>
        /// <param name="username">The username of the session</param>
        /// <param name="domain">The domain the user is a member of</param>
        /// <returns>Access Gateway access information for this user</returns>
        public AccessInfo GetAccessInfo(string sessionId, string username, string domain)
        {
            // A new SOAP proxy is created and disposed per call, so no connection state is shared
            // between requests or threads.
            using (var webService = new AuthenticationServiceSoap {Url = WebServiceUrl})
            {
                GetAccessInformationResult result;
                try
                {
                    // call out to the web service to get the access information
                    result = webService.GetAccessInformation(sessionId, username, domain);
                }
                catch (Exception ex)
                {
                    // Any failure of the call itself becomes an AGCommunicationException, which is
                    // the only type the caller treats as "try the next endpoint".
                    var message = string.Format(CultureInfo.CurrentCulture, Resources.AuthSvcUnknownAccessInfoError, webService.Url);
                    throw new AGCommunicationException(message, ex);
                }

                // A zero status code means success; any other value is a service-side refusal and
                // is raised as a plain AGException, so the caller does not fail over to another
                // endpoint.
                if (result.StatusCode != 0)
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Resources.AuthSvcAccessInfoFailed, result.StatusString, result.StatusCode);
                    throw new AGException(message);
                }

                // Username, domain and session id come from the arguments rather than from the
                // service reply.
                return new AccessInfo
                {
                    AccessConditions = result.SmartAccessConditions,
                    AccessMode = result.MpsAccessMode,
                    AGDomain = domain,
                    AGUsername = username,
                    ClientAddress = result.ClientAddress,
                    ClientName = result.MpsClientName,
                    FarmId = result.FarmId,
                    FarmName = result.FarmName,
                    SslProxyHost = result.SSLProxyHost,
                    SessionId = sessionId
                };
            }
        }

        /// <summary>
        /// This function informs the Access Gateway that a session is being logged out
        /// </summary>
        /// <param name="sessionId">The session id to logout</param>
        /// <param name="username">The username to logout</param>
        /// <param name="domain">The domain to logout</param>
        public void LogoutSession(string sessionId, string username, string domain)
        {
            using (var webService = new AuthenticationServiceSoap {Url = WebServiceUrl})
            {
                LogoutResult result;
                try
                {
                    result = webService.Logout(sessionId, username, domain);
                }
                catch (Exception ex)
                {
                    // Unlike GetAccessInfo, a transport failure here is reported as a plain
                    // AGException carrying only the inner message, so callers cannot tell it apart
                    // from a refusal by its type.
                    var message = string.Format(CultureInfo.CurrentCulture, Resources.AuthSvcUnknownLogoutError, webService.Url, ex.Message);
                    throw new AGException(message);
                }

                if (result.StatusCode != 0)
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Resources.AuthSvcLogoutFailed, result.StatusString, result.StatusCode);
                    throw new AGException(message);
                }
            }
        }

        #endregion
    }
}
