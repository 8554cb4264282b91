namespace Obrotro.DeliveryServicesClients.Sessions.RequestHandler
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
    using Obrotro.DeliveryServicesClients.Utilities;

    /// <summary>
    /// Encapsulates the raw communication with the network
    /// </summary>
    public interface ISessionsRequestHandler
    {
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
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="SessionStateDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        WebResponseWrapper ListAvailable(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders);

        /// <summary>
        /// Launches a session or gets the LaunchUrl (e.g. ICA-File) for a session that is already running.
        /// </summary>
        /// <param name="url">
        ///  The url (without leading slash!) for the HTTP resource (e.g. sessions/available)<br/>
        /// 
        /// </param>
        /// <param name="token">
        ///  The value of the Authorization header<br/>
        /// 
        /// </param>
        /// <param name="parameters">
        ///  The body parameters (e.g the launchreference)<br/>
        /// 
        /// </param>
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="LaunchResultDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        WebResponseWrapper LaunchSession(string url, string token, LaunchParametersDto parameters, Dictionary<string, string> extraHeaders);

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
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="SessionResultDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        WebResponseWrapper Disconnect(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders);
        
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
        /// <param name="extraHeaders">Optional extra headers to be sent with the request</param>
        /// <returns>
        /// The WebResponse from the HttpWebRequest<br/>
        /// (can be converted into a <see cref="SessionResultDto"/> using the <see cref="Serialization"/> class)
        /// </returns>
        WebResponseWrapper Logoff(string url, string token, SessionParametersDto parameters, Dictionary<string, string> extraHeaders);

    }
}
