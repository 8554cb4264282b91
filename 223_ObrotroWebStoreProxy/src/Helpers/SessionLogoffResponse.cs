/*
 * Reads and writes a small XML document that reports whether a session logoff succeeded, using
 * XmlSerializer with a fixed root element name and namespace. Read parses a stream with DTD
 * processing prohibited and whitespace skipped. Write serializes the instance into a stream as
 * UTF-8, with the namespace declared as the default so elements carry no prefix.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace Obrotro.Web.StoreProxy.Helpers
{
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class SessionLogoffResponse
    {
        public const string Namespace = "http://obrotro.com/web-receiver/1-0/auth/resourceslogoffresponse";
        public const string RootElementName = "authenticationlogoffresponse";

        public const string ContentType = "application/vnd.obrotro.webreceiver.resourceslogoffresponse+xml; charset=utf-8";

        public const string IcaSessionLogoffResultElementName = "sessionLogoffResult";
        [XmlElement(ElementName = IcaSessionLogoffResultElementName, IsNullable = false)]
        public bool IcaSessionLogoffSuccess { get; set; }

        /// <summary>
        /// UTF-8 without a byte order mark; Write passes this to its XmlTextWriter.
        /// </summary>
        public static Encoding ContentEncoding = new UTF8Encoding(false);

        public SessionLogoffResponse(Boolean icaSessionLogoffState)
        {
            IcaSessionLogoffSuccess = icaSessionLogoffState;  
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build instances during Read.
        /// </summary>
        public SessionLogoffResponse(){}

        public static SessionLogoffResponse Read(Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SessionLogoffResponse), Namespace);
            var textReader = new XmlTextReader(stream)
            {
                WhitespaceHandling = WhitespaceHandling.None,
                DtdProcessing = DtdProcessing.Prohibit
            };
            // Malformed XML or a root element other than the expected name and namespace makes
            // Deserialize throw InvalidOperationException rather than return null.
            var logoffResponse = serializer.Deserialize(textReader) as SessionLogoffResponse;
            return logoffResponse;
        }

        public void Write(Stream stream)
        {
            var namespaces = new XmlSerializerNamespaces();
            // The empty prefix makes Namespace the default xmlns on the root, so no generated
            // prefix appears.
            namespaces.Add("", Namespace);

            XmlSerializer serializer = new XmlSerializer(typeof(SessionLogoffResponse));
            var textWriter = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(textWriter, this, namespaces);
        }
    }
}
