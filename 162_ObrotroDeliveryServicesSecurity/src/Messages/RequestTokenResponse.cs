using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.Security.Diagnostics;
using Obrotro.DeliveryServices.Security.Messages.Exceptions;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// The token response message. Its setters reject bad values as they are assigned, and IsValid
    /// checks the object as a whole before it is written.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestTokenResponse
    {
        /// <summary>
        /// <para>The XML namespace for all elements in the RequestTokenResponse.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the namespace of this class.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is http://obrotro.com/delivery-services/1-0/auth/requesttokenresponse.</para>
        /// </remarks>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/requesttokenresponse";

        /// <summary>
        /// <para>The name of the root element for the XML format RequestTokenResponse.</para>
        /// <para>This read only field contains the name of the root element for the xml format of a RequestTokenResponse message.</para>
        /// </summary>
        /// <value>This property is a read only <see cref="System.String"/> field containing the name of the root element in RequestTokenResponse message.</value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is requesttokenresponse</para>
        /// </remarks>
        public const string RootElementName = "requesttokenresponse";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's ServiceId.</para>
        /// <para>This read only field contains the name of the for-service element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of for-service element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is for-service.</para>
        /// </remarks>
        public const string ForServiceElementName = "for-service";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's ServiceUrl.</para>
        /// <para>This read only field contains the name of the for-service-url element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of for-service-url element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is for-service-url.</para>
        /// </remarks>
        public const string ForServiceUrlElementName = "for-service-url";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's issued time.</para>
        /// <para>This read only field contains the name of the issued element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of issued element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is issued.</para>
        /// </remarks>
        public const string IssuedElementName = "issued";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's expiry.</para>
        /// <para>This read only field contains the name of the expiry element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of expiry element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is expiry.</para>
        /// </remarks>
        public const string ExpiryElementName = "expiry";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's lifetime.</para>
        /// <para>This read only field contains the name of the lifetime element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of lifetime element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is lifetime.</para>
        /// </remarks>
        public const string LifetimeElementName = "lifetime";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's required template.</para>
        /// <para>This read only field contains the name of the token-template element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of token-template element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is token-template</para>
        /// </remarks>
        public const string TokenTemplateElementName = "token-template";

        /// <summary>
        /// <para>The name of the element for the RequestTokenResponse's token.</para>
        /// <para>This read only field contains the name of the token element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of token element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is token</para>
        /// </remarks>
        public const string TokenElementName = "token";

        /// <summary>
        /// <para>The value of the "Content-Type" HTTP Header for a RequestTokenResponse.</para>
        /// </summary>
        public const string ContentType = @"application/vnd.obrotro.requesttokenresponse+xml";

        public RequestTokenResponse()
        {
            // The namespace is mapped to the empty prefix so that the elements are written
            // unprefixed in the default namespace.
            Namespaces = new XmlSerializerNamespaces();
            Namespaces.Add(string.Empty, Namespace);
        }

        protected XmlSerializerNamespaces Namespaces { get; set; }

        #region Template Properties

        private string serviceId = string.Empty;
        [XmlElement(ElementName = ForServiceElementName, IsNullable = false)]
        public string ServiceId
        {
            get
            {
                return serviceId;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", ForServiceElementName);
                }

                serviceId = value;
            }
        }

        private string issued;
        [XmlElement(ElementName = IssuedElementName, IsNullable = false)]
        public string Issued
        {
            get
            {
                return issued;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", IssuedElementName);
                }

                // This parse is only a check: a value that cannot be parsed throws, and the
                // original string is stored unchanged.
                DateTime.Parse(value, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.RoundtripKind);

                issued = value;
            }
        }

        private string expiry;
        [XmlElement(ElementName = ExpiryElementName, IsNullable = false)]
        public string Expiry
        {
            get
            {
                return expiry;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", ExpiryElementName);
                }
                DateTime.Parse(value, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.RoundtripKind);

                expiry = value;
            }
        }

        private string lifetime;
        [XmlElement(ElementName = LifetimeElementName, IsNullable = false)]
        public string Lifetime
        {
            get
            {
                return lifetime;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", LifetimeElementName);
                }

                // The stored value is normalised, so the getter may return different text from
                // what was assigned.
                TimeSpan ts = TimeSpan.Parse(value);
                lifetime = ts.ToCanonicalString();
            }
        }

        /// <summary>
        /// Sets all three time fields together so that they agree. For example, an issue time of
        /// 10:00 and an expiry of 11:30 give a lifetime of 01:30:00.
        /// </summary>
        public void SetTokenLifetime(DateTime dtIssued, DateTime dtExpiry)
        {
            // Equal times are accepted and give a zero lifetime.
            if (dtExpiry < dtIssued)
            {
                throw new System.ArgumentOutOfRangeException("dtExpiry");
            }

            TimeSpan ts = dtExpiry - dtIssued;

            lifetime = ts.ToCanonicalString();
            // Both times are converted to UTC and written in round-trip "o" form, for example
            // 2000-01-01T10:00:00.0000000Z.
            issued = dtIssued.ToUniversalTime().ToString("o");
            expiry = dtExpiry.ToUniversalTime().ToString("o");
        }

        private string tokenTemplate;
        [XmlElement(ElementName = TokenTemplateElementName, IsNullable = false)]
        public string TokenTemplate
        {
            get
            {
                return tokenTemplate;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", TokenTemplateElementName);
                }

                tokenTemplate = value;
            }
        }

        private string token;
        [XmlElement(ElementName = TokenElementName, IsNullable = false)]
        public string Token
        {
            get
            {
                return token;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", TokenElementName);
                }

                token = value;
            }
        }
        #endregion
        public virtual bool IsValid
        {
            get
            {
                DateTime dtIssued, dtExpiry;
                TimeSpan ts;
                // An empty token template passes this check; only null fails it. The date checks
                // here use the current culture, not the invariant culture the setters use.
                bool isValid = !String.IsNullOrEmpty(ServiceId)
                    && !String.IsNullOrEmpty(Token)
                    && (null != TokenTemplate)
                    && !String.IsNullOrEmpty(Expiry) && DateTime.TryParse(Expiry, out dtExpiry)
                    && !String.IsNullOrEmpty(Issued) && DateTime.TryParse(Issued, out dtIssued)
                    && !String.IsNullOrEmpty(Lifetime) && TimeSpan.TryParse(Lifetime, out ts);

                if (!isValid)
                {
                    var tracer = Security.Diagnostics.Trace.Tracer;
                    if (tracer.TraceError)
                    {
                        tracer.WriteError("RequestTokenResponse Error, was invalid.");
                        tracer.WriteError("\tExpiry: {0}", Expiry);
                        tracer.WriteError("\tIssued: {0}", Issued);
                        tracer.WriteError("\tLifetime: {0}", Lifetime);
                        tracer.WriteError("\tFor service: {0}", ServiceId);
                        tracer.WriteError("\tRequired Token Template: {0}", TokenTemplate);
                        // Only the presence of the token is logged, never its value.
                        tracer.WriteError("\tToken: {0}", String.IsNullOrEmpty(Token) ? "(empty)" : "(present)");
                    }
                }

                return isValid;
            }
        }

        public static Encoding ContentEncoding = new UTF8Encoding(false);
        /// <summary>
        /// Throws before any bytes are written if the message is invalid. The writer is not flushed
        /// or closed here, so the caller has to do that on the stream.
        /// </summary>
        public void Write(Stream stream)
        {
            if (!IsValid)
            {
                throw new Security.Messages.Exceptions.RequestTokenResponseException();
            }
            var serializer = new XmlSerializer(GetType());
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, Namespaces);
        }
    }
}
