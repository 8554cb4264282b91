using System;
using System.Web;
using System.Web.Mvc;
using Obrotro.DesktopAppliance.Attributes;
using Obrotro.DesktopAppliance.Models;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.Web.Proxy.Filters;

namespace Obrotro.DesktopAppliance.Controllers
{
    /// <summary>
    /// The Order values make the session state filter run first, so AuthCookie, CSRF and derived
    /// filters can use DaSessionState.
    /// </summary>
    [OutputCache(CacheProfile = "NoCache", Order = 5)]
    [AuthCookieAttribute(Order = 3)]
    [DaSessionStateConsumer(Order = 1)]
    [CsrfToken(Order = 4)]
    public class DaControllerBase : Controller, IDaSessionStateConsumer, IAuthTokenProvider
    {
        #region Implementation of IAuthTokenProvider

        /// <summary>
        /// NonAction stops MVC from exposing this as a routable action.
        /// </summary>
        [NonAction]
        public RequestTokenResponse GetAuthToken()
        {
            return DaSessionState.AuthManager.PrimaryToken;
        }

        #endregion

        /// <summary>
        /// A constant for the client name cookie name.
        /// </summary>
        protected const string DEVICEID_COOKIE = "CtxsDeviceId";

        private const string CDATA_PREFIX = "<![CDATA[";

        private const string CDATA_SUFFIX = "]]>";

        /// <summary>
        /// Gets or sets the session object
        /// </summary>
        public DaSessionState DaSessionState { get; set; }

        /// <summary>
        /// Gets the clientname cookie.
        /// </summary>
        /// <value>The client name cookie.</value>
        protected string DeviceId 
        {
            get
            {
                // Falls back to a fixed placeholder when the device has no id cookie.
                if (Request.Cookies[DEVICEID_COOKIE] == null)
                    return "noclientname";

                return Request.Cookies[DEVICEID_COOKIE].Value;
            }
        }

        /// <summary>
        /// Gets the session id.
        /// </summary>
        /// <value>The session id.</value>
        protected string SessionId
        {
            get
            {
                if (HttpContext.Session == null)
                    return ("No Session Id:");

                return HttpContext.Session.SessionID;
            }
        }

        /// <summary>
        /// Encodes the supplied string in a CDATA block unless it already contains the CDATA suffix which
        /// indicates it was already wrapped in a CDATA block. In this case the string is checked for HTML elements
        /// and these will be encoded.
        /// </summary>
        /// <param name="messageText">The message text.</param>
        /// <returns></returns>
        protected string EncodeMessage(string messageText)
        {
            // A text that already holds "]]>" cannot go inside a CDATA block without ending it
            // early, so it is HTML-encoded instead.
            if (messageText.IndexOf(CDATA_SUFFIX, StringComparison.Ordinal) != -1)
            {
                messageText = HttpUtility.HtmlEncode(messageText);
            }
            else
            {
                messageText = CDATA_PREFIX + messageText + CDATA_SUFFIX;
            }

            return messageText;
        }

        /// <summary>
        /// Gets the localised string matching the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The message.</returns>
        protected string GetMessage(string key)
        {
            // A missing key or resource string yields diagnostic text instead of null, so later
            // encoding never gets null.
            return key == null
                       ?
                    "Null message key"
                       :
                    Properties.Strings.ResourceManager.GetString(key, Properties.Strings.Culture) ?? "No string for key: " + key;
        }

        /// <summary>
        /// Gets the localised string matching the specified key, and wraps it a CDATA block.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        protected string GetEncodedMessage(string key)
        {
            string messageText = GetMessage(key);
            return EncodeMessage(messageText);
        }
    }
}
