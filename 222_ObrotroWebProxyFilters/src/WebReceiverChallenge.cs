namespace Obrotro.Web.Proxy.Filters {
    using System.Linq;
    using System.Web.Mvc;

    /// <summary>
    /// Web Receiver challenge type.
    /// Should match WebReceier ChallengeType
    /// </summary>
    public enum WebReceiverChallengeType {
        /// <summary>
        /// Token-Required challenge type
        /// </summary>
        TokenRequired,

        /// <summary>
        /// Token-Expired challenge type
        /// </summary>
        TokenExpired,

        // The names the store and authentication controllers set for the same challenges.
        AuthChallenge = TokenRequired,
        /// <summary>
        /// Aliases share the underlying values, so a value parsed from any of these names compares
        /// equal to TokenRequired or TokenExpired.
        /// </summary>
        Http = TokenRequired,
        TknExp = TokenExpired,

        // The names the desktop appliance's resources enumerator sets; a general failure is the default type.
        ExpiredToken = TokenExpired,
        /// <summary>
        /// Because values repeat, ToString may return any alias name. Compare values, not names.
        /// </summary>
        UnexpectedError = TokenRequired,
    }

    /// <summary>
    /// This class generates a custom 200 response which includes the web receiver mime type and challenge token headers.
    /// When ActionResults are set to non null results in Authorization filter, sites are setting custom headers to 200
    /// and Content-Type  to “application/x-x509-ca-cert” which the browser interprets as the certificate file and 
    /// prompts the user to save or open the file. With this send custom headers to 200. Also, content type of “application/xml" 
    /// is not prompting download for .NET2.0 so support this HTTP Content-Type ehich supports custom headers.
    /// SuppressContent: When set to true , the HTTP content will be suppressed and only the HTTP headers will be sent to the client.  
    /// </summary>
    public class WebReceiverChallenge : ActionResult {
        #region Protected Attribures
        /// <summary>
        /// Web receiver challenge header
        /// </summary>
        protected const string WebReceiverChallengeHeader = "ObrotroWebReceiver-Authenticate";

        /// <summary>
        /// Token-required challenge
        /// </summary>
        protected const string TokenRequiredChallengeHeaderValue = "TokenRequired";

        /// <summary>
        /// Token-Expired Challenge
        /// </summary>
        protected const string TokenExpiredChallengeHeaderValue = "TokenExpired";

        /// <summary>
        /// This defaults to TokenRequired, which is zero, so an unset type sends the token-required
        /// header.
        /// </summary>
        private WebReceiverChallengeType _challengeType;

        private bool _suppressContent = true;

        /// <summary>
        /// Gets or sets a bool that indicates whether the HTTP content is suppressed so that only the HTTP headers
        /// are sent to the client.
        /// </summary>
        public bool SuppressContent { get { return _suppressContent; } set { _suppressContent = value; } }
        
        /// <summary>
        /// Gets or sets the real error type that will be sent back to the browser.
        /// </summary>
        public WebReceiverChallengeType ChallengeType {
            get {
                return _challengeType;
            }
            set {
                _challengeType = value;
            }
        }

        #endregion

        /// <summary>
        /// Enables processing of the result of an action method by a custom type that inherits from the
        /// ActionResult class.
        /// </summary>
        /// <param name="context">context of the request.</param>
        public override void ExecuteResult(ControllerContext context)
        {
            var response = context.HttpContext.Response;
            // The challenge is signalled only by the header. Clients cannot tell it from success
            // by the status code.
            response.StatusCode = 200;
            // This discards anything already written to the response before the challenge body.
            response.ClearContent();
            // Only TokenExpired, or its aliases, selects the expired value. Every other value
            // sends TokenRequired.
            var headerValue = this._challengeType == WebReceiverChallengeType.TokenExpired ? TokenExpiredChallengeHeaderValue : TokenRequiredChallengeHeaderValue;
            response.AddHeader(WebReceiverChallengeHeader, headerValue);
            response.ContentType = "application/xml";
            response.Write(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            response.Write(@"<unauthorized>access is denied due to invalid credentials</unauthorized>");
           
            // Suppression is on by default, so the XML body above is dropped and only the headers
            // are sent.
            if (this._suppressContent) {
                // Mono would still announce the length of the content written above.
                response.ClearContent();
                response.SuppressContent = true;
            }
        }
    }
}
