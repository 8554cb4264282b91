/*
 * XML message that carries a token to refresh and an optional lifetime, read from and written to
 * streams with XmlSerializer. Read and Write both apply IsValid, so a message without a token, or
 * with a lifetime that does not parse, is refused in either direction with a
 * RefreshTokenException. Serializer failures on read are traced and rethrown as that exception,
 * with the original inside.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.Security.Messages.Exceptions;

using Security = Obrotro.DeliveryServices.Security;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// Asks a token service for a fresh copy of a token it issued, for RequestedLifetime (empty:
    /// the relying party's default).
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RefreshToken
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/refreshtoken";

        public const string RootElementName = "refreshtoken";

        public const string TokenElementName = "token";

        public const string RequestedLifetimeElementName = "reqlifetime";

        public const string ContentType = @"application/vnd.obrotro.refreshtoken+xml";

        /// <summary>
        /// UTF-8 without a byte order mark, the encoding Write uses.
        /// </summary>
        public static Encoding ContentEncoding = new UTF8Encoding(false);

        [XmlElement(ElementName = TokenElementName)]
        public string Token { get; set; }

        [XmlElement(ElementName = RequestedLifetimeElementName)]
        public string RequestedLifetime { get; set; }

        /// <summary>
        /// A token, and a lifetime that is empty or a time span.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                TimeSpan lifetime;
                // A null lifetime counts as empty. "01:00:00" parses; "1h" does not and makes the
                // message invalid.
                return !string.IsNullOrEmpty(Token)
                    && (string.IsNullOrEmpty(RequestedLifetime) || TimeSpan.TryParse(RequestedLifetime, out lifetime));
            }
        }

        public static RefreshToken Read(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(RefreshToken), Namespace);
                // Prohibiting DTDs makes any document with a DOCTYPE fail to read. The serializer
                // reports that and other XML errors as an InvalidOperationException, which is
                // caught below.
                var reader = new XmlTextReader(stream)
                {
                    WhitespaceHandling = WhitespaceHandling.None,
                    DtdProcessing = DtdProcessing.Prohibit
                };
                var toRet = serializer.Deserialize(reader) as RefreshToken;
                if ((null == toRet) || !toRet.IsValid)
                {
                    Security.Diagnostics.Trace.Tracer.WriteError("RefreshToken.Read() Error, an invalid refresh token was read");
                    throw new RefreshTokenException();
                }

                return toRet;
            }
            catch (InvalidOperationException ex)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("RefreshToken.Read() Serialization Error: {0}", ex);
                throw new RefreshTokenException(Properties.Resources.XmlReadError, ex);
            }
        }

        public void Write(Stream stream)
        {
            if (!IsValid)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("RefreshToken.Write() Error, trying to write an invalid refresh token");
                throw new RefreshTokenException();
            }

            var ns = new XmlSerializerNamespaces();
            // Mapping the namespace to no prefix writes the root with a default xmlns and no other
            // namespace declarations.
            ns.Add(string.Empty, Namespace);

            var serializer = new XmlSerializer(typeof(RefreshToken));
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, ns);
            // The writer is flushed but not disposed, so the caller's stream stays open.
            writer.Flush();
        }
    }
}
