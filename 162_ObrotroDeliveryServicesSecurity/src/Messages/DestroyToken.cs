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
    /// The message a client sends to revoke a token.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class DestroyToken
    {
        /// <summary>
        /// <para>The XML namespace for all elements in the DestroyToken.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the namespace of this class.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is http://obrotro.com/delivery-services/1-0/auth/destroytoken.</para>
        /// </remarks>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/destroytoken";

        /// <summary>
        /// <para>The name of the root element for the XML format DestroyToken.</para>
        /// <para>This read only field contains the name of the root element for the xml format of a DestroyToken message.</para>
        /// </summary>
        /// <value>This property is a read only <see cref="System.String"/> field containing the name of the root element in DestroyToken message.</value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is destroytoken</para>
        /// </remarks>
        public const string RootElementName = "destroytoken";

        /// <summary>
        /// <para>The name of the element for the DestroyToken's token.</para>
        /// <para>This read only field contains the name of the token element.</para>
        /// </summary>
        /// <value><para>A <see cref="System.String"/> instance containing the name of token element in this message.</para></value>
        /// <remarks>
        /// <para>This is a read only <see cref="System.String"/> instance. Value is token</para>
        /// </remarks>
        public const string TokenElementName = "token";

        /// <summary>
        /// <para>The value of the "Content-Type" HTTP Header for a DestroyToken.</para>
        /// </summary>
        public const string ContentType = @"application/vnd.obrotro.destroytoken+xml";

        private string token = string.Empty;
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

        public static Encoding ContentEncoding = new UTF8Encoding(false);

        /// <summary>
        /// Serialization errors, a null result and an empty token all end as DestroyTokenException.
        /// DTD processing is prohibited.
        /// </summary>
        public static DestroyToken Read(Stream stream)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DestroyToken), Namespace);
                var reader = new XmlTextReader(stream)
                {
                    WhitespaceHandling = WhitespaceHandling.None,  // Make sure Value (Text) comes back without spaces
                    DtdProcessing = DtdProcessing.Prohibit
                };
                var toRet = serializer.Deserialize(reader) as DestroyToken;
                if ((null == toRet) || string.IsNullOrEmpty(toRet.Token))
                {
                    Security.Diagnostics.Trace.Tracer.WriteError("DestoryToken.Read() Error, an empty token was read");
                    throw new DestroyTokenException();
                }
                return toRet;
            }
            catch (InvalidOperationException ex)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("DestoryToken.Read() Serialization Error: {0}", ex);
                throw new DestroyTokenException(Properties.Resources.XmlReadError, ex);
            }
        }

        public void Write(Stream stream)
        {
            // Checks the field directly, so the default empty token is also refused.
            if (string.IsNullOrEmpty(token))
            {
                Security.Diagnostics.Trace.Tracer.WriteError("DestoryToken.Write() Error, trying to write an empty token");
                throw new DestroyTokenException();
            }

            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, Namespace);

            var serializer = new XmlSerializer(typeof(DestroyToken));
            // The writer is not flushed or closed here, so the caller has to finish the stream.
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, ns);
        }
    }
}
