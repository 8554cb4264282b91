using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Web;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Reads headers of the browser's request and picks those the proxy relays to the delivery
    /// services.
    /// </summary>
    public static class HeadersHelper
    {
        /// <summary>
        /// Headers that describe the browser's hop to the proxy rather than the call to the
        /// delivery services.
        /// </summary>
        private static readonly string[] NotForwarded = { "Host", "Referer", "If-None-Match" };

        /// <summary>
        /// All request headers except Host, Referer and If-None-Match, and except those that an
        /// HttpWebRequest only takes through its properties (Accept, Content-Type, Connection, ...).
        /// </summary>
        public static Dictionary<string, string> GetHeadersToForwardToDS(HttpRequestBase request)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in request.Headers)
            {
                if (Array.Exists(NotForwarded, n => n.Equals(name, StringComparison.OrdinalIgnoreCase)) ||
                    WebHeaderCollection.IsRestricted(name))
                {
                    continue;
                }

                headers[name] = request.Headers[name];
            }

            return headers;
        }

        /// <summary>
        /// The value of the named header, or null when it is absent.
        /// </summary>
        public static string GetHeader(NameValueCollection headers, string name)
        {
            return headers == null ? null : headers[name];
        }
    }
}
