namespace Obrotro.Web.Proxy.Filters {
    using System.Diagnostics;
    using System.Text;
    using System.Web;

    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// Creates a session cookie and validates that the browser presents that cookie on subsequent requests to the 
    /// receiver.
    /// </summary>
    public class AuthCookie {
        private static readonly TraceSource FiltersTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Filters");

        const string NAME = "CtxsAuthId";

        /// <summary>
        /// Creates a cookie with a random value and sets it on the response.
        /// </summary>
        /// <param name="httpContext">the context of the request.</param>
        public static void Set(HttpContextBase httpContext)
        {
            // The same random value goes to both the session and the cookie. Verify passes only
            // while the two agree.
            var secret = RandomString.Create();
            CookieHelper.CreateSessionCookie(httpContext, NAME, secret);
            httpContext.Session[NAME] = secret;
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
            var cookie = (string)httpContext.Session[NAME];
            string value = null;
            // The cookie is looked up by its UTF-8 URL-encoded name, and its value is decoded
            // before it is compared with the session copy.
            var headerCookie = httpContext.Request.Cookies[HttpUtility.UrlEncode(NAME, Encoding.UTF8)];
            if (headerCookie != null)
            {
                value = HttpUtility.UrlDecode(headerCookie.Value, Encoding.UTF8);
            }

            FiltersTraceSource.TraceInformation("Verify: called");

            // A session with no stored value passes whatever the request carries. Otherwise the
            // decoded cookie must match exactly, and a missing cookie fails.
            return cookie == null || cookie == value;
        }
    }
}
