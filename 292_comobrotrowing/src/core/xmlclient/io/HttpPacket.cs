using System.Text;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.io
{

    /// <summary>
    /// Fields and wire constants shared by request and response packets. Header names received from
    /// the server are compared against these case-insensitively.
    /// </summary>
    public abstract class HttpPacket
    {
        /// <summary>
        /// Mime content type in messages.
        /// </summary>
        protected string contentType = null;

        /// <summary>
        /// Length of content.
        /// </summary>
        protected int contentLength = 0;

        /// <summary>
        /// HTTP version major number.
        /// </summary>
        protected int versionMajor = 0;

        /// <summary>
        /// HTTP version minor number.
        /// </summary>
        protected int versionMinor = 0;

        //
        // These can be adjusted according to local requirements.
        // They are not part of the protocol.
        //

        protected static readonly string HTTP_VERSION_STRING = "HTTP/";
        protected static readonly string HTTP_REQUEST_LINE_SEPERATOR = " ";
        protected static readonly string HTTP_VERSION_SEPERATOR = ".";
        protected static readonly string HTTP_HEADER_VAL_SEPERATOR = ": ";
        protected static readonly string HTTP_CRLF = "\r\n";

        //
        // HTTP request header types.
        //

        protected static readonly string HTTP_HEADER_CONTENTTYPE = "Content-Type";
        protected static readonly string HTTP_HEADER_CONTENTLENGTH = "Content-Length";
        protected static readonly string HTTP_HEADER_HOST = "Host";
        protected static readonly string HTTP_HEADER_CONNECTION = "Connection";
        protected static readonly string HTTP_KEEPALIVE = "Keep-Alive";
        protected static readonly string HTTP_CLOSE = "Close";
        protected static readonly string HTTP_REQUESTMETHOD_POST = "POST";
        /// <summary>
        /// Response headers are matched against both this name and Transfer-Encoding. The value is
        /// compared case-insensitively with Chunked.
        /// </summary>
        protected static readonly string HTTP_HEADER_TRANSFERCODING = "Transfer-Coding";
        protected static readonly string HTTP_HEADER_TRANSFERENCODING = "Transfer-Encoding";
        protected static readonly string HTTP_TRANSFERCODING_CHUNKED = "Chunked";
        /// <summary>
        /// Basic credentials are sent under this header name, not the standard Authorization
        /// header.
        /// </summary>
        protected static readonly string HTTP_HEADER_AUTHORIZATION = "X-Authorization";
        protected static readonly string HTTP_AUTH_BASIC = "Basic";

        protected static readonly int HTTP_CLIENT_VERSION_MAJOR = 1;
        protected static readonly int HTTP_CLIENT_VERSION_MINOR = 1;
        /// <summary>
        /// Every request is posted to this path unless RequestURI is changed.
        /// </summary>
        protected static readonly string HTTP_WEBPN_URI = "/scripts/wpnbr.dll";

        /// <summary>
        /// Client hard-coded value.
        /// </summary>
        public static readonly string HTTP_CONTENTTYPE_CHARLOTTE = "text/xml";

        /// <summary>
        /// Response status HTTP_STATUS_CONTINUE = 100, HTTP_STATUS_OK = 200.
        /// Client server response action depends on which case is selected.
        /// Some values unsupported.
        /// </summary>
        protected static readonly int HTTP_STATUS_CONTINUE = 100;
        /// <summary>
        /// Only a 200 response gets its body framing set up. Other statuses leave the body
        /// unreadable.
        /// </summary>
        protected static readonly int HTTP_STATUS_OK = 200;
    }
}
