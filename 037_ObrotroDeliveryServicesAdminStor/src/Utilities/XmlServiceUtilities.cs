using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Utilities
{
    [Localizable(false)]
    // This code makes an unauthenticated network request to an XML service(eg. Wing).

    //
    // Be careful with HTTP redirects: The wpnbr.dll service will generate 302 http redirects
    // if the user tries to access the wrong site.  We cannot read the NFuse response embedded
    // inside the redirect; we get back just HTML.
    //
    // There is the the security issue of avoiding DTD external entity attacks:
    // http://msdn.microsoft.com/en-us/magazine/ee335713.aspx#id0100038
    // The fix is
    // <1> Disable external DTD processing
    // <2> Do not use a UriResolver when parsing NFuse XML replies.
    // <3> Use "http://" or "https://" ONLY for the NFuse Service Endpoint path.
    // 

    /// <summary>
    /// Contains methods for testing whether a host runs an NFuse XML service
    /// and for reading the capabilities it reports.
    /// </summary>
    public static class XmlServiceUtilities
    {
        /// <summary>
        /// The request declares the DTD, so replies may carry one as well; LoadXml allows the
        /// declaration but never resolves external entities.
        /// </summary>
        private const string cannedCapabilitiesRequestString =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<!DOCTYPE NFuseProtocol SYSTEM \"NFuse.dtd\">\n" +
            "<NFuseProtocol version=\"5.5\">\n" +
            "    <RequestCapabilities>\n" +
            "    </RequestCapabilities>\n" +
            "</NFuseProtocol>\n";

        /// <summary>
        /// UTF-8 without a byte order mark, so the request body starts straight with the XML
        /// declaration.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);

        private static readonly byte[] cannedCapabilitiesRequest = encoding.GetBytes(cannedCapabilitiesRequestString);

        /// <summary>
        /// Only http and https are accepted, compared without regard to case, so "HTTP" passes as
        /// well.
        /// </summary>
        private static readonly HashSet<string> validProtocols = new HashSet<string>(new[] 
        { 
            Uri.UriSchemeHttp, 
            Uri.UriSchemeHttps,
        }, StringComparer.OrdinalIgnoreCase);

        private const string nfuseServicePath = "/scripts/wpnbr.dll";
        private const string nfuseResponseRootXpath = "/NFuseProtocol";
        private const string nfuseResponseCapabilitiesIdsXpath = "/NFuseProtocol/ResponseCapabilities/CapabilityId";

        public static bool TestNFuseService(string protocol, string hostAndPort)
        {
            List<string> capabilities;
            return TestNFuseService(protocol, hostAndPort, out capabilities);
        }

        public static bool TestNFuseService(string protocol, string hostAndPort, out List<string> capabilities)
        {
            // Validate arguments:
            if (!validProtocols.Contains(protocol))
            {
                throw new ArgumentOutOfRangeException("protocol");
            }
            if (string.IsNullOrEmpty(hostAndPort))
            {
                throw new ArgumentOutOfRangeException("hostAndPort");
            }

            // Cleared up front so every early return leaves capabilities null.
            capabilities = null;

            // Build the request string:
            string uriString = string.Format("{0}{1}{2}{3}", protocol, Uri.SchemeDelimiter, hostAndPort, nfuseServicePath);

            // Make the HTTP request:
            byte[] responseBytes = MakeRequest(uriString, cannedCapabilitiesRequest);
            Logger.TraceInfo("Capabilities response:\r\n{0}", ToDebugString(responseBytes));

            // A null result means the request or the read failed; that is reported as "no
            // service", not thrown.
            if (responseBytes == null) { return false; }

            bool valid = IsValidResponse(responseBytes, out capabilities);

            Logger.TraceInfo("IsValidNFuseService: {0} Capabilities: {1}", valid, ToDebugArray(capabilities));
            return valid;
        }


        private static bool IsValidResponse(byte[] responseXml, out List<string> capabilities)
        {
            capabilities = null;

            XmlDocument xml = LoadXml(responseXml);
            if (xml == null) { return false; }

            XmlNode node = xml.SelectSingleNode(nfuseResponseRootXpath);
            // Any well-formed XML without an NFuseProtocol root, such as a redirect page, is
            // rejected here.
            if (node == null) { return false; }

            XmlNodeList nodeList = xml.SelectNodes(nfuseResponseCapabilitiesIdsXpath);
            if (nodeList != null)
            {
                // A valid root with no CapabilityId nodes gives an empty list, not null.
                capabilities = nodeList.Cast<XmlNode>().Select(xmlNode => xmlNode.InnerText.Trim()).ToList();
            }

            return true;
        }

        private static byte[] MakeRequest(string uriString, byte[] requestContent)
        {
            try
            {
                // The as-cast yields null for a scheme that is not HTTP; validProtocols limits
                // callers to http and https.
                HttpWebRequest request = WebRequest.Create(uriString) as HttpWebRequest;

                request.ContentType = "text/xml"; // Default if no ContentType http header provided
                request.ProtocolVersion = new Version(1, 1); // The only supported WPN http protocol version
                request.Method = "POST"; // HTTP request type
                request.KeepAlive = true; // The default

                // Write the request
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(requestContent, 0, requestContent.Length);
                    requestStream.Flush();
                }

                // Get the response object
                // If we receive an HTTP exception, we will assume the service is unavailable
                WebResponse response = request.GetResponse();
                using (Stream responseStream = response.GetResponseStream())
                {
                    return ToBytes(responseStream);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning("Failed to make successful request to '{0}': {1}", uriString, ex);
            }
            return null;
        }


        private static XmlDocument LoadXml(byte[] xmlBytes)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                using (MemoryStream memoryStream = new MemoryStream(xmlBytes))
                {
                    // Allow the DTD declaration but
                    // use no UriResolver for external entities.
                    XmlReaderSettings settings = new XmlReaderSettings { ProhibitDtd = false, XmlResolver = null };

                    using (XmlReader xmlReader = XmlReader.Create(memoryStream, settings))
                    {
                        xmlDocument.Load(xmlReader);
                    }

                    return xmlDocument;
                }
            }
            catch (Exception ex)
            {
                // This goes to Trace rather than Logger, so it may end up in a different listener.
                Trace.TraceWarning("Failed to parse xml: {0}\r\n{1}", ex, ToDebugString(xmlBytes));
            }
            return null;
        }

        private static byte[] ToBytes(Stream stream)
        {
            try
            {
                byte[] bytes = new byte[2048];
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    int bytesRead;
                    // Reads 2 KB at a time until the stream ends; a 5000-byte reply takes three
                    // reads of 2048, 2048 and 904.
                    while ((bytesRead = stream.Read(bytes, 0, 2048)) > 0)
                    {
                        memoryStream.Write(bytes, 0, bytesRead);
                    }
                    return memoryStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // A read that fails partway returns null, so a partial reply is never parsed.
                Logger.TraceWarning("Failed to read stream: {0}", ex);
                return null;
            }
        }

        private static string ToDebugArray(List<string> values)
        {
            return values != null ? "[" + string.Join(", ", values.ToArray()) + "]" : "NULL";
        }

        private static string ToDebugString(byte[] bytes)
        {
            if (bytes == null) { return "NULL"; }

            try
            {
                return "'" + encoding.GetString(bytes) + "'";
            }
            catch (Exception) { }

            // The byte-count fallback is only reached if decoding throws.
            return string.Format("byte[{0}]", bytes.Count());
        }
    }
}
