/*
 * XML message that asks a token service for a token. It is read and written like RefreshToken:
 * XmlSerializer with a default namespace, IsValid applied on both Read and Write, and failures
 * turned into a RequestTokenException. TrimRequestLifetime can be called before Write to cap the
 * lifetime at an expiry, and any lifetime it sets is in canonical time-span form.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;

using Security = Obrotro.DeliveryServices.Security;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// Asks a token service for a token for the service ServiceId, to be presented at ServiceUrl,
    /// for RequestedLifetime (empty: the service's default) with the named token template.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestToken
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/requesttoken";

        public const string RootElementName = "requesttoken";

        public const string ForServiceElementName = "for-service";

        public const string ForServiceUrlElementName = "for-service-url";

        public const string RequestedLifetimeElementName = "reqlifetime";

        public const string RequestTokenTemplateElementName = "request-token-template";

        public const string ContentType = @"application/vnd.obrotro.requesttoken+xml";

        /// <summary>
        /// UTF-8 without a byte order mark, used by Write.
        /// </summary>
        public static Encoding ContentEncoding = new UTF8Encoding(false);

        [XmlElement(ElementName = ForServiceElementName)]
        public string ServiceId { get; set; }

        [XmlElement(ElementName = ForServiceUrlElementName)]
        public string ServiceUrl { get; set; }

        [XmlElement(ElementName = RequestedLifetimeElementName)]
        public string RequestedLifetime { get; set; }

        [XmlElement(ElementName = RequestTokenTemplateElementName)]
        public string RequestTokenTemplate { get; set; }

        /// <summary>
        /// A service id, an absolute service URL, a template (may be empty) and a lifetime that is
        /// empty or a time span.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                TimeSpan lifetime;
                return !string.IsNullOrEmpty(ServiceId)
                    && Uri.IsWellFormedUriString(ServiceUrl, UriKind.Absolute)
                    && RequestTokenTemplate != null
                    && (string.IsNullOrEmpty(RequestedLifetime) || TimeSpan.TryParse(RequestedLifetime, out lifetime));
            }
        }

        /// <summary>
        /// Shortens the requested lifetime (an empty one too) so that a token issued now does not
        /// outlive the given expiry.
        /// </summary>
        public void TrimRequestLifetime(DateTime expiry)
        {
            // Both times are converted to UTC so they are compared on one scale. An expiry already
            // in the past is clamped to zero remaining.
            TimeSpan remaining = expiry.ToUniversalTime() - SystemTime.Now.ToUniversalTime();
            if (remaining < TimeSpan.Zero)
            {
                remaining = TimeSpan.Zero;
            }

            TimeSpan requested;
            // With 30 minutes left, "01:00:00" becomes "00:30:00" plus any fraction of a second,
            // and "00:10:00" stays. An empty or unparseable lifetime also becomes the remaining
            // time, and an expiry already passed gives "00:00:00".
            if (string.IsNullOrEmpty(RequestedLifetime) || !TimeSpan.TryParse(RequestedLifetime, out requested) || requested > remaining)
            {
                RequestedLifetime = remaining.ToCanonicalString();
            }
        }

        public static RequestToken Read(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(RequestToken), Namespace);
                // Same reader settings as RefreshToken.Read: whitespace nodes are skipped and DTDs
                // are refused.
                var reader = new XmlTextReader(stream)
                {
                    WhitespaceHandling = WhitespaceHandling.None,
                    DtdProcessing = DtdProcessing.Prohibit
                };
                var toRet = serializer.Deserialize(reader) as RequestToken;
                // A deserialized message must pass IsValid, so a relative service URL or a missing
                // template is rejected here.
                if ((null == toRet) || !toRet.IsValid)
                {
                    Security.Diagnostics.Trace.Tracer.WriteError("RequestToken.Read() Error, an invalid request token was read");
                    throw new RequestTokenException();
                }

                return toRet;
            }
            catch (InvalidOperationException ex)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("RequestToken.Read() Serialization Error: {0}", ex);
                throw new RequestTokenException(Properties.Resources.XmlReadError, ex);
            }
        }

        public void Write(Stream stream)
        {
            if (!IsValid)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("RequestToken.Write() Error, trying to write an invalid request token");
                throw new RequestTokenException();
            }

            var ns = new XmlSerializerNamespaces();
            // An empty prefix writes the root in the default namespace without extra declarations.
            ns.Add(string.Empty, Namespace);

            var serializer = new XmlSerializer(typeof(RequestToken));
            // The writer is flushed but not disposed, so the caller's stream stays open.
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, ns);
            writer.Flush();
        }
    }
}
