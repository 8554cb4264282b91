using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

using Obrotro.DeliveryServices.Security.Messages.Exceptions;

using Security = Obrotro.DeliveryServices.Security;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// The reply to a destroy-token message, holding a single status string.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class DestroyTokenResponse
    {
        /// <summary>
        /// <para>The XML namespace for all elements in the DestroyTokenResponse.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the namespace of this class.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is http://obrotro.com/delivery-services/1-0/auth/destroytokenresponse.</para>
        /// </remarks>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/destroytokenresponse";

        /// <summary>
        /// <para>The name of the root element for the XML format DestroyTokenResponse.</para>
        /// <para>This read only field contains the name of the root element for the xml format of a DestroyTokenResponse message.</para>
        /// </summary>
        /// <value>This property is a read only <see cref="System.String"/> field containing the name of the root element in DestroyTokenResponse message.</value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is destroytokenresponse</para>
        /// </remarks>
        public const string RootElementName = "destroytokenresponse";

        /// <summary>
        /// <para>The name of the element for the DestroyTokenResponse's status.</para>
        /// <para>This read only field contains the name of the status element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of status element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is status</para>
        /// </remarks>
        public const string StatusElementName = "status";

        /// <summary>
        /// <para>The value of the "Content-Type" HTTP Header for a DestroyTokenResponse.</para>
        /// </summary>
        public const string ContentType = @"application/vnd.obrotro.destroytokenresponse+xml";

        private string status = string.Empty;
        [XmlElement(ElementName = StatusElementName, IsNullable = false)]
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", StatusElementName);
                }
                status = value;
            }
        }

        public static Encoding ContentEncoding = new UTF8Encoding(false);

        /// <summary>
        /// Serialization errors, a null result and an empty status all end as
        /// DestroyTokenResponseException. DTD processing is prohibited.
        /// </summary>
        public static DestroyTokenResponse Read(Stream stream) 
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DestroyTokenResponse), Namespace);
                var reader = new XmlTextReader(stream)
                {
                    WhitespaceHandling = WhitespaceHandling.None,  // Make sure Value (Text) comes back without spaces
                    DtdProcessing = DtdProcessing.Prohibit
                };
                var resp = serializer.Deserialize(reader) as DestroyTokenResponse;
                if ((null == resp) || string.IsNullOrEmpty(resp.Status))
                {
                    Security.Diagnostics.Trace.Tracer.WriteError("DestoryTokenResponse.Read() Error, an empty response or status was read");
                    throw new DestroyTokenResponseException();
                }
                return resp;
            }
            catch (InvalidOperationException ex)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("DestoryTokenResponse.Read() Serialization error: {0}",ex);
                throw new DestroyTokenResponseException(Properties.Resources.XmlReadError, ex);
            }
        }

        public void Write(Stream stream)
        {
            // Checks the field directly, so the default empty status is refused, since the setter
            // alone cannot stop it.
            if (string.IsNullOrEmpty(status))
            {
                Security.Diagnostics.Trace.Tracer.WriteError("DestoryTokenResponse.Write() Error, attempting to write an empty status");
                throw new DestroyTokenResponseException();
            }

            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, Namespace);

            var serializer = new XmlSerializer(typeof(DestroyTokenResponse));
            // The writer is not flushed or closed here, so the caller has to finish the stream.
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, ns);
        }
    }
}
