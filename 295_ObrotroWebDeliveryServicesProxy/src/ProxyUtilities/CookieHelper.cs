using System;
using System.Text;
using System.Web;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Sets and drops the proxy's cookies on the response. Names and values are URL-encoded as
    /// UTF-8, the way the filters read them back.
    /// </summary>
    public static class CookieHelper
    {
        /// <summary>
        /// A cookie without an expiry, so the browser keeps it for its session only.
        /// </summary>
        public static void CreateSessionCookie(HttpContextBase httpContext, string name, string value)
        {
            CreateSessionCookie(httpContext, name, value, true);
        }

        /// <summary>
        /// httpOnly false lets the page's script read the cookie (the CSRF token it sends back).
        /// </summary>
        public static void CreateSessionCookie(HttpContextBase httpContext, string name, string value, bool httpOnly)
        {
            var cookie = new HttpCookie(HttpUtility.UrlEncode(name, Encoding.UTF8), HttpUtility.UrlEncode(value, Encoding.UTF8))
            {
                HttpOnly = httpOnly,
                Secure = httpContext.Request.IsSecureConnection
            };
            httpContext.Response.Cookies.Set(cookie);
        }

        /// <summary>
        /// A cookie that outlives the browser session (the desktop appliance's device id).
        /// </summary>
        public static void CreatePersistentCookie(HttpContextBase httpContext, string name, string value)
        {
            var cookie = new HttpCookie(HttpUtility.UrlEncode(name, Encoding.UTF8), HttpUtility.UrlEncode(value, Encoding.UTF8))
            {
                HttpOnly = true,
                Secure = httpContext.Request.IsSecureConnection,
                Expires = DateTime.Now.AddYears(1)
            };
            httpContext.Response.Cookies.Set(cookie);
        }

        /// <summary>
        /// Tells the browser to drop one of the proxy's own cookies.
        /// </summary>
        public static void Expire(HttpContextBase httpContext, string name)
        {
            Clear(httpContext, HttpUtility.UrlEncode(name, Encoding.UTF8));
        }

        /// <summary>
        /// Tells the browser to drop a cookie under its name as sent, emptying its value.
        /// </summary>
        public static void Clear(HttpContextBase httpContext, string name)
        {
            var cookie = new HttpCookie(name, string.Empty)
            {
                Expires = DateTime.Now.AddYears(-1)
            };
            httpContext.Response.Cookies.Set(cookie);
        }
    }
}
