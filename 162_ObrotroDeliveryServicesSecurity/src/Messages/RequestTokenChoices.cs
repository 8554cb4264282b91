/*
 * XML list of authentication choices that can only be read. Read deserializes the document, then
 * checks each choice for a protocol and an absolute location. Both these failures and serializer
 * errors become a RequestTokenChoicesException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.Security.Messages.Exceptions;

using Security = Obrotro.DeliveryServices.Security;

namespace Obrotro.DeliveryServices.Security.Messages
{
    /// <summary>
    /// The authentication protocols a client may use to get a token, each with the location that
    /// serves it.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestTokenChoices
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/requesttokenchoices";

        public const string RootElementName = "requesttokenchoices";

        public const string ChoiceElementName = "choice";

        public const string ContentType = @"application/vnd.obrotro.requesttokenchoices+xml";

        public static Encoding ContentEncoding = new UTF8Encoding(false);

        [XmlElement(ElementName = ChoiceElementName)]
        public List<RequestTokenChoice> Choices { get; set; } = new List<RequestTokenChoice>();

        public static RequestTokenChoices Read(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(RequestTokenChoices), Namespace);
                // Whitespace nodes are skipped, and a document with a DOCTYPE fails to read.
                var reader = new XmlTextReader(stream)
                {
                    WhitespaceHandling = WhitespaceHandling.None,
                    DtdProcessing = DtdProcessing.Prohibit
                };
                var toRet = serializer.Deserialize(reader) as RequestTokenChoices;
                // The as-cast guards against a null result from Deserialize.
                if (null == toRet)
                {
                    Security.Diagnostics.Trace.Tracer.WriteError("RequestTokenChoices.Read() Error, no choices were read");
                    throw new RequestTokenChoicesException();
                }

                foreach (var choice in toRet.Choices)
                {
                    // One choice without a protocol, or with a relative location such as "/auth",
                    // rejects the whole message. Its protocol goes into the trace and the
                    // exception message.
                    if (string.IsNullOrEmpty(choice.Protocol) || !Uri.IsWellFormedUriString(choice.Location, UriKind.Absolute))
                    {
                        Security.Diagnostics.Trace.Tracer.WriteError("RequestTokenChoices.Read() Error, an invalid choice was read: {0}", choice.Protocol);
                        // There is no inner exception, since this is a content error rather than a
                        // serializer failure.
                        throw new RequestTokenChoicesException(string.Format(Properties.Resources.InvalidRequestTokenChoiceFormat, choice.Protocol), null);
                    }
                }

                return toRet;
            }
            catch (InvalidOperationException ex)
            {
                Security.Diagnostics.Trace.Tracer.WriteError("RequestTokenChoices.Read() Serialization Error: {0}", ex);
                // Serializer failures, malformed XML among them, keep the original exception as
                // the inner one.
                throw new RequestTokenChoicesException(Properties.Resources.XmlReadError, ex);
            }
        }
    }
}
