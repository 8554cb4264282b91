/*
 * Builds an HTTP request head and writes it into a buffering output stream. The constructor fixes
 * the method, URI and version; callers then assign optional header properties, and each assignment
 * records a bit in a flags field. writeHeaders emits the request line, then only the headers whose
 * bit is set, plus Connection and authorization headers driven by KeepAlive and Username. Nothing
 * is flushed here; the bytes stay in the output stream's buffer until its flush is called.
 */
using System.Text;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.util;
using Encoding = System.Text.Encoding;

namespace com.obrotro.wing.core.xmlclient.io
{

    public class HttpRequestPacket : HttpPacket
    {
        /// <summary>
        /// Bits combined in setFields that mark a header property as assigned, so writeHeaders can
        /// tell an unset header from a default value such as a zero length.
        /// </summary>
        public static readonly int HttpContentTypeSetFlag = 0x00000001;
        public static readonly int HttpContentLengthSetFlag = 0x00000002;
        public static readonly int HttpHostSetFlag = 0x00000004;
        /// <summary>
        /// UTF-8 without a byte order mark, so the credential bytes carry no preamble before Base64
        /// encoding.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);

        private readonly HttpDataOutputStream outStream;

        /// <summary>
        /// Host attribute.
        /// </summary>
        private string host;

        /// <summary>
        /// Which properties have been set flags.
        /// </summary>
        private int setFields;

        /// <summary>
        /// Request method.
        /// </summary>
        private readonly string requestMethod;

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="outStream"></param>
        public HttpRequestPacket(HttpDataOutputStream outStream)
        {
            this.outStream = outStream;
            // The request line is written from these inherited fields; the VersionMajor and
            // VersionMinor auto-properties are separate storage and do not change what
            // writeHeaders emits.
            versionMajor = HTTP_CLIENT_VERSION_MAJOR;
            versionMinor = HTTP_CLIENT_VERSION_MINOR;
            RequestURI = HTTP_WEBPN_URI;
            requestMethod = HTTP_REQUESTMETHOD_POST;
        }
        /// <summary>
        /// Write Headers. Writes http (or valid request type) headers.
        /// </summary>
        public void writeHeaders()
        {
            // Request line
            outStream.writeAsciiString(requestMethod);
            // With the constructor defaults the request line comes out as "POST /scripts/wpnbr.dll
            // HTTP/1.1" followed by CRLF.
            outStream.writeAsciiString(HTTP_REQUEST_LINE_SEPERATOR);

            outStream.writeAsciiString(RequestURI);
            outStream.writeAsciiString(HTTP_REQUEST_LINE_SEPERATOR);

            outStream.writeAsciiString(HTTP_VERSION_STRING);
            outStream.writeAsciiString(versionMajor.ToString());
            outStream.writeAsciiString(HTTP_VERSION_SEPERATOR);

            outStream.writeAsciiString(versionMinor.ToString());
            outStream.writeAsciiString(HTTP_CRLF);

            // Headers
            if ((setFields & HttpContentTypeSetFlag) != 0)
            {
                outStream.writeAsciiString(HTTP_HEADER_CONTENTTYPE);
                outStream.writeAsciiString(HTTP_HEADER_VAL_SEPERATOR);
                outStream.writeAsciiString(contentType);
                outStream.writeAsciiString(HTTP_CRLF);
            }

            // Headers always appear in this fixed order (Content-Type, Host, Content-Length),
            // whatever order the properties were assigned in.
            if ((setFields & HttpHostSetFlag) != 0)
            {
                outStream.writeAsciiString(HTTP_HEADER_HOST);
                outStream.writeAsciiString(HTTP_HEADER_VAL_SEPERATOR);
                outStream.writeAsciiString(host);
                outStream.writeAsciiString(HTTP_CRLF);
            }

            if ((setFields & HttpContentLengthSetFlag) != 0)
            {
                outStream.writeAsciiString(HTTP_HEADER_CONTENTLENGTH);
                outStream.writeAsciiString(HTTP_HEADER_VAL_SEPERATOR);
                outStream.writeAsciiString(contentLength.ToString());
                outStream.writeAsciiString(HTTP_CRLF);
            }

            // When KeepAlive is false no Connection header is written at all.
            if (KeepAlive)
            {
                outStream.writeAsciiString(HTTP_HEADER_CONNECTION);
                outStream.writeAsciiString(HTTP_HEADER_VAL_SEPERATOR);
                outStream.writeAsciiString(HTTP_KEEPALIVE);
                outStream.writeAsciiString(HTTP_CRLF);
            }

            // The header is sent whenever Username is non-null, even if Password is null.
            if (Username != null)
            {
                outStream.writeAsciiString(HTTP_HEADER_AUTHORIZATION);
                outStream.writeAsciiString(HTTP_HEADER_VAL_SEPERATOR);
                outStream.writeAsciiString(HTTP_AUTH_BASIC + " " + GetAuthString());
                outStream.writeAsciiString(HTTP_CRLF);
            }

            // Terminating CRLF
            outStream.writeAsciiString(HTTP_CRLF);
        }

        /// <summary>
        /// Set content type.
        /// </summary>
        public string ContentType
        {
            get { return contentType; }
            set
            {
                // Null is ignored, so the earlier value and flag stay; once set, the header cannot
                // be switched off through this property.
                if (value != null)
                {
                    contentType = value;
                    setFields |= HttpContentTypeSetFlag;
                }
            }
        }

        /// <summary>
        /// Set content length.
        /// </summary>
        public int ContentLength
        {
            get { return contentLength; }
            set
            {
                // Any value sets the flag, so ContentLength = 0 still writes "Content-Length: 0".
                contentLength = value;
                setFields |= HttpContentLengthSetFlag;
            }
        }

        /// <summary>
        /// Set host.
        /// </summary>
        public string Host
        {
            get 
            {
                return host;
            }

            set
            {
                // As with ContentType, null leaves the earlier host and flag in place.
                if( value != null )
                {
                    host = value;
                    setFields |= HttpHostSetFlag;
                }
            }
        }

        /// <summary>
        /// Get/set http version major.
        /// </summary>
        public int VersionMajor { get; set; }

        /// <summary>
        /// Get/set http version minor.
        /// </summary>
        public int VersionMinor { get; set; }

        /// <summary>
        /// Get/set keep alive mode.
        /// </summary>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Get/set URI.
        /// </summary>
        public string RequestURI { get; set; }

        /// <summary>
        /// Get/set username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Get/set password.
        /// </summary>
        public string Password { get; set; }

        private string GetAuthString()
        {
            try
            {
                // The ?? binds after the string concatenation, which is never null; a null
                // Password simply concatenates as empty, so Username "u" with no password encodes
                // "u:".
                return Base64Codec.encode(encoding.GetBytes(Username + ":" + Password ?? ""));
            }
            catch(System.Exception e)
            {
                WingTraceHelper.NetworkTracer.WriteError("writeHeaders: exception={0}", e);

                // An encoding failure is traced and yields an empty string, so the header is
                // written as "Basic " with no credentials rather than aborting writeHeaders.
                return "";
            }
        }
    }
}
