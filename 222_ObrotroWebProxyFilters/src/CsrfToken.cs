namespace Obrotro.Web.Proxy.Filters {
    using System.Diagnostics;
    using System.Web;

    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// Creates a session cookie and validates that the browser presents that cookie on subsequent requests to the receiver.
    /// </summary>
    public class CsrfToken {
        private static readonly TraceSource FiltersTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Filters");

        const string NAME = "CsrfToken";
        const string HEADER_NAME = "Csrf-Token";

        /// <summary>
        /// The returned token matches the value now held in the session and the new cookie.
        /// </summary>
        private static string CreateAndSetCookie(HttpContextBase httpContext) {
            var token = RandomString.Create();
            httpContext.Session[NAME] = token;
            CookieHelper.CreateSessionCookie(httpContext, NAME, token, false);
            return token;
        }

        /// <summary>
        /// Returns the Csrf token for the current session. Not that this will not regenerate the token. If the token 
        /// is expired, Verify should be called first.
        /// </summary>
        /// <param name="httpContext">the context of the request.</param>
        /// <returns>the csrf token for the current session.</returns>
        public static string Get(HttpContextBase httpContext)
        {
            // This stays null until Verify has run at least once in the session.
            return httpContext.Session[NAME] as string;
        }

        /// <summary>
        /// Declare the cookie as expired. This will not work for browsers that do not support http only cookies, 
        /// which only account for a small percentage of browsers in the wild.
        /// </summary>
        /// <param name="httpContext">the context of the request.</param>
        public static void Expire(HttpContextBase httpContext)
        {
            CookieHelper.Expire(httpContext, NAME);
        }

        /// <summary>
        /// Verify the cookie. This will not work for browsers that do not support http only cookies, which only 
        /// account for a small percentage of browsers in the wild.
        /// </summary>
        /// <param name="httpContext">the context of the request.</param>
        /// <returns>a bool that indicates whether the cookie is valid.</returns>
        public static bool Verify(HttpContextBase httpContext)
        {
            var cookie = (string) httpContext.Session[NAME];
            var value = GetCsrfTokenFromRequest(httpContext);

            FiltersTraceSource.TraceInformation("Verify: called");

            // Verify has a side effect here: the first check in a session always passes and issues
            // the token that later requests must echo.
            if (cookie == null)
            {
                // No matter what if the cookie doesn't exist in the session
                // regenerate it and return success.
                CreateAndSetCookie(httpContext);
                return true;
            }

            // A request that carries no token fails here, because the session value is never null
            // at this point.
            return cookie == value;
        }

        private static string GetCsrfTokenFromRequest(HttpContextBase httpContext) {
            string value = httpContext.Request.Headers.Get(HEADER_NAME);

            // The header always wins. The query string is read only for GET and only when the
            // header is absent, under the name "CsrfToken" rather than "Csrf-Token".
            if (value == null && httpContext.Request.HttpMethod.ToUpper() == "GET") {
                value = httpContext.Request.QueryString[NAME];
            }

            return value;
        }
    }
}
