using System;
using System.Linq;
using System.Text;

using com.obrotro.wing.core.xmlclient.transactions;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;

namespace com.obrotro.wing.core.xmlclient.types {
    /// <summary> An exception encapsulating XML client error conditions.  These
    /// conditions / exceptions are meant to be visible outside of the
    /// library.
    /// </summary>
    /// <remarks>
    /// Some patterns in the class:
    /// 1) What is errorId and what is a message in the exception?
    ///    We construct new message from given errorID and args, 
    ///    Then, XmlClientProtocolLibrary ID2MSG converts the error ID to XmlErrorId
    /// </remarks>
    public abstract class XmlClientException : Exception {
        protected XmlClientException(String errorId)
            : this(errorId, new object[0]) {
        }

        /// <summary>
        /// Message is the id followed by the arguments, e.g. ("Err", {1, null}) gives "Err(1,)".
        /// </summary>
        protected XmlClientException(String errorId, object[] args)
            : this(errorId, XmlClientException.buildMessage(errorId, args), args) { }

        protected XmlClientException(String errorId, String message, object[] args)
            : base(message) {
            this.ErrorId = errorId;
            // Null arguments become an empty array so callers never see null.
            this.ErrorArguments = args ?? new object[0];
        }

        public abstract void logException(ParsedTransaction transaction, String xmlServiceStatus);

        public object[] ErrorArguments { get; private set; }


        public bool isEqual(String errorId) {
            // Throws if ErrorId is null, which happens when a subclass passes a null id.
            return this.ErrorId.Equals(errorId);
        }

        public string ErrorId { get; private set; }

        public String XmlErrorId { get; set; }
        public String RequestClass { get; set; }

        private static String buildMessage(String errorId, object[] args) {
            var sb = new StringBuilder();
            sb.Append(errorId);

            if (args != null && args.Length > 0) {
                sb.Append("(");
                // Null arguments print as empty text rather than throwing.
                sb.Append(String.Join(",", args.Select(o => (o ?? "").ToString()).ToArray()));
                sb.Append(")");
            }

            return sb.ToString();
        }
    }
}
