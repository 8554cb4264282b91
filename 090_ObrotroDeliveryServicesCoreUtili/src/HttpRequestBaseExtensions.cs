using System.Web;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Reads the client's address and proxy headers from an HTTP request.
    /// </summary>
    public static class HttpRequestBaseExtensions
    {
        public static readonly string XForwardedForHeaderName = "X-Forwarded-For";

        /// <summary>
        /// The address of the peer that sent the request.
        /// </summary>
        public static string GetRemoteAddress(this HttpRequestBase request)
        {
            return request.UserHostAddress;
        }

        /// <summary>
        /// The network address of the computer connected to this server.
        /// </summary>
        public static string GetClientAddress(this HttpRequestBase request)
        {
            return request.GetRemoteAddress();
        }

        /// <summary>
        /// A comma separated header that may stand several times, as one comma separated value;
        /// null when the request has no such header.
        /// </summary>
        public static string GetCombinedMultipleCsvHeaderValue(this HttpRequestBase request, string headerName)
        {
            var values = request.Headers.GetValues(headerName);
            return values == null ? null : string.Join(",", values);
        }
    }
}
