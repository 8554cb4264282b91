namespace Obrotro.DeliveryServicesClients.Sessions
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
    using Obrotro.DeliveryServicesClients.Sessions.RequestHandler;
    using Obrotro.DeliveryServicesClients.Utilities;

    /// <summary>
    /// A client for querying the DeliveryController session module
    /// </summary>
    public class SessionsClient
    {
        /// <summary>
        /// Gets the RequestHandler for the sessionsclient, defaults to SessionsHttpRequestHandler<br/>
        /// (see <see cref="ISessionsRequestHandler"/>)
        /// </summary>
        private ISessionsRequestHandler RequestHandler { get; set; }

        /// <summary>
        /// Initializes a new instance of the SessionsClient class.
        /// </summary>
        public SessionsClient()
        {
            // Default handler posts over HTTP; the other constructor lets tests or callers swap in
            // their own ISessionsRequestHandler.
            this.RequestHandler = new SessionsHttpRequestHandler();
        }

        /// <summary>
        /// Initializes a new instance of the SessionsClient class using a custom RequestHandler.
        /// </summary>
        /// <param name="customHandler">
        /// The customHandler.
        /// </param>
        public SessionsClient(ISessionsRequestHandler customHandler)
        {
            // No null check is made here, so a null handler only fails later, when the first
            // request is attempted.
            this.RequestHandler = customHandler;
        }

        /// <summary>
        /// Queries the list of available sessions (filtered).
        /// </summary>
        /// <param name="serviceUrl">
        /// The controller URL.
        /// </param>
        /// <param name="token">
        /// The authorization token.
        /// </param>
        /// <param name="parameters">
        /// The query parameters.
        /// </param>
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <param name="challenge">
        /// The authentication challenge.
        /// </param>
        /// <returns>
        /// The sessions state DTO.
        /// </returns>
        public SessionStateDto ListAvailableSessions(string serviceUrl, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            // The out parameter must be assigned on every path, so it starts as null and is set
            // again only when a failed request turns out to be an authentication challenge.
            challenge = null;
            WebResponseWrapper webResponse;

            try
            {
                webResponse = this.RequestHandler.ListAvailable(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                // Returns a parsed challenge or rethrows; when it returns, the caller gets a null
                // result plus the challenge and is expected to authenticate and retry.
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }

            // Reached only when the handler returned without throwing, so challenge stays null
            // here; a body that is not valid SessionStateDto XML fails in deserialization and is
            // not turned into a challenge.
            return Serialization.DeserializeXml<SessionStateDto>(webResponse.Contents);
        }

        /// <summary>
        /// The launch session.
        /// </summary>
        /// <param name="serviceUrl">
        /// The controller URL.
        /// </param>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <param name="challenge">
        /// The challenge.
        /// </param>
        /// <returns>
        /// The launch result DTO.
        /// </returns>
        public LaunchResultDto LaunchSession(string serviceUrl, string token, LaunchParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            challenge = null;
            WebResponseWrapper webResponse;

            try
            {
                webResponse = this.RequestHandler.LaunchSession(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }

            // A null return from this method therefore always means a challenge was received,
            // because every other failure is thrown out of the call.
            return Serialization.DeserializeXml<LaunchResultDto>(webResponse.Contents);
        }

        /// <summary>
        /// Disconnects authorized session.
        /// </summary>
        /// <param name="serviceUrl">
        /// The controller URL.
        /// </param>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <param name="challenge">
        /// The challenge.
        /// </param>
        /// <returns>
        /// The session result DTO.
        /// </returns>
        public SessionResultDto Disconnect(string serviceUrl, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            challenge = null;
            WebResponseWrapper webResponse;

            try
            {
                webResponse = this.RequestHandler.Disconnect(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }

            return Serialization.DeserializeXml<SessionResultDto>(webResponse.Contents);
        }

        /// <summary>
        /// Terminates authorized session.
        /// </summary>
        /// <param name="serviceUrl">
        /// The controller URL.
        /// </param>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="parameters">
        /// The parameters.
        /// </param>
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <param name="challenge">
        /// The challenge.
        /// </param>
        /// <returns>
        /// The session result DTO.
        /// </returns>
        public SessionResultDto Logoff(string serviceUrl, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders, out ObneZoChallenge challenge)
        {
            challenge = null;
            WebResponseWrapper webResponse;

            try
            {
                webResponse = this.RequestHandler.Logoff(serviceUrl, token, parameters, extraHeaders);
            }
            catch (Exception ex)
            {
                challenge = TryGetChallenge(ex, serviceUrl);
                return null;
            }

            return Serialization.DeserializeXml<SessionResultDto>(webResponse.Contents);
        }

        /// <summary>
        /// Tries the get challenge.
        /// </summary>
        /// <param name="ex">
        /// The ex.
        /// </param>
        /// <param name="serviceUrl">
        /// The service URL.
        /// </param>
        /// <returns>
        /// The challenge.
        /// </returns>
        /// <exception cref="Exception">
        /// rethrows if challenge cannot be parsed or is not an auth challenge
        /// </exception>
        private static ObneZoChallenge TryGetChallenge(Exception ex, string serviceUrl)
        {
            // Only a WebException can carry the server's challenge; any other exception type, and
            // any WebException that is not recognized as a challenge, falls through to the
            // rethrow.
            if (ex is WebException && ObneZoChallenge.IsObneZoChallenge((WebException)ex))
            {
                // The service URL is passed along so the challenge is tied to the endpoint that
                // issued it; a serviceUrl that is not an absolute URI makes the Uri constructor
                // throw here instead of returning.
                var challenge = ObneZoChallenge.Parse((WebException)ex, new Uri(serviceUrl));
                return challenge;
            }

            // Rethrowing with "throw ex" restarts the stack trace at this method, so the original
            // throw site inside the handler is no longer shown in the trace.
            throw ex;
        }
    }
}
