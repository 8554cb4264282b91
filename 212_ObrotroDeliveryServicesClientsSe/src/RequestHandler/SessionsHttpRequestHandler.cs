namespace Obrotro.DeliveryServicesClients.Sessions.RequestHandler
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
    using Obrotro.DeliveryServicesClients.Utilities;

    /// <summary>
    /// Encapsulates the raw communication with the network, implements the ISessionsRequestHandler interface
    /// </summary>
    public class SessionsHttpRequestHandler : ISessionsRequestHandler
    {
        #region Public methods and operators

        /// <summary>
        /// Lists the available sessions (filter by desktop or applications possible)
        /// </summary>
        /// <param name="url">
        /// The url (without leading slash!) for the HTTP resource (e.g. sessions/available)<br/>
        /// 
        /// </param>
        /// <param name="token">
        /// The value of the Authorization header<br/>
        /// 
        /// </param>
        /// <param name="parameters">
        /// The body parameters (Filter for listings?) or empty<br/>
        /// 
        /// </param>
        /// <param name="extraHeaders">
        /// Additional headers to be sent.
        /// </param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="SessionStateDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        public WebResponseWrapper ListAvailable(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // Body goes out as sessionparams XML and the reply is requested as sessionstate XML;
            // Disconnect and Logoff send the same body type but ask for sessionresults instead, so
            // the Accept value is what tells these calls apart besides the url.
            var data = HttpHelpers.ReceiveResponse(
                url,
            token,
            new HttpRequestParameters
                {
                    Method = "POST",
                    ContentType = "application/vnd.obrotro.sessionparams+xml",
                    Accept = "application/vnd.obrotro.sessionstate+xml",
                    ExtraHeaders = extraHeaders
                },
                parameters);

            // The response is handed back unread; deserializing it into a SessionStateDto is left
            // to the caller, which in SessionsClient happens only after the request succeeded.
            return data;
        }

        /// <summary>
        /// Launches a session or gets the LaunchUrl (e.g. ICA-File) for a session that is already running.
        /// </summary>
        /// <param name="url">
        /// The url (without leading slash!) for the HTTP resource (e.g. sessions/available)<br/>
        /// 
        /// </param>
        /// <param name="token">
        /// The value of the Authorization header<br/>
        /// 
        /// </param>
        /// <param name="parameters">
        /// The body parameters (e.g the launchreference)<br/>
        /// 
        /// </param>
        /// <param name="extraHeaders">
        /// Additional headers to be sent.
        /// </param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="LaunchResultDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        public WebResponseWrapper LaunchSession(string url, string token, LaunchParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // Launch is the only call that posts launchparams and asks for launchdata, so a
            // parameters object of another type cannot be sent through here.
            var data = HttpHelpers.ReceiveResponse(
                    url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    ContentType = "application/vnd.obrotro.launchparams+xml",
                    Accept = "application/vnd.obrotro.launchdata+xml",
                    ExtraHeaders = extraHeaders
                },
                    parameters);

            // Any failure raised inside HttpHelpers.ReceiveResponse is not caught here; it reaches
            // the caller unchanged, which is where SessionsClient looks for an authentication
            // challenge.
            return data;
        }

        /// <summary>
        /// Disconnects a session (filter by desktop or applications possible)
        /// </summary>
        /// <param name="url">
        /// The url (without leading slash!) for the HTTP resource (e.g. sessions/available)<br/>
        /// 
        /// </param>
        /// <param name="token">
        /// The value of the Authorization header<br/>
        /// 
        /// </param>
        /// <param name="parameters">
        /// The body parameters (Filter for disconnecting?) or empty<br/>
        /// 
        /// </param>
        /// <param name="extraHeaders">
        /// Additional headers to be sent.
        /// </param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="SessionResultDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        public WebResponseWrapper Disconnect(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // Same request shape as Logoff apart from the url; only the server endpoint decides
            // whether the matched sessions are disconnected or logged off.
            var data = HttpHelpers.ReceiveResponse(
                    url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    ContentType = "application/vnd.obrotro.sessionparams+xml",
                    Accept = "application/vnd.obrotro.sessionresults+xml",
                    ExtraHeaders = extraHeaders
                },
                    parameters);

            return data;
        }

        /// <summary>
        /// Logs off a session (filter by desktop or applications possible)
        /// </summary>
        /// <param name="url">
        /// The url (without leading slash!) for the HTTP resource (e.g. sessions/available)<br/>
        /// 
        /// </param>
        /// <param name="token">
        /// The value of the Authorization header<br/>
        /// 
        /// </param>
        /// <param name="parameters">
        /// The body parameters (Filter for logging off?) or empty<br/>
        /// 
        /// </param>
        /// <param name="extraHeaders">
        /// Additional headers to be sent.
        /// </param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="SessionResultDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        public WebResponseWrapper Logoff(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders)
        {
            // Accept and ContentType are listed in a different order than in the other methods,
            // which has no effect since both are set by name on the same object.
            var data = HttpHelpers.ReceiveResponse(
                    url,
                token,
                new HttpRequestParameters
                {
                    Method = "POST",
                    Accept = "application/vnd.obrotro.sessionresults+xml",
                    ContentType = "application/vnd.obrotro.sessionparams+xml",
                    ExtraHeaders = extraHeaders
                },
                    parameters);

            return data;
        }


        #endregion
    }
}
