using System;
using com.obrotro.wing.core.xmlclient.transactions;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Error data for indicating an error in the wire transport.
    /// </summary>
    public class WireException : XmlClientException
    {
        /// <summary>
        /// Error ID to indicate a read error from an open socket to an XML service.
        /// </summary>
        public static readonly String ErrorId_ServerReadError = "ServerReadError";

        /// <summary>
        /// Error ID to indicate a write error to an open socket to an XML service.
        /// </summary>
        public static readonly String ErrorId_ServerWriteError = "ServerWriteError";

        /// <summary>
        /// Error ID to indicate that the socket attempt to contact an XML service was refused.
        /// </summary>
        public static readonly String ErrorId_ConnectionRefused = "ConnectionRefused";

        /// <summary>
        /// Error ID to indicate that the machine at a host name could not be found or we could not find DNS.
        /// </summary>
        public static readonly String ErrorId_UnknownHost = "UnknownHost";

        /// <summary>
        /// Error ID to indicate the HTTP response was malformed.
        /// </summary>
        public static readonly String ErrorId_BadHTTPSyntax = "BadHTTPSyntax";

        /// <summary>
        /// Error ID to indicate the Charlotte response body malformed.
        /// </summary>
        public static readonly String ErrorId_BadCharlotteSyntax = "BadCharlotteSyntax";

        /// <summary>
        /// Error ID to indicate the response packet ended before we had sent or received all the octets.
        /// </summary>
        public static readonly String ErrorId_PrematurePacketEnd = "PrematurePacketEnd";

        /// <summary>
        /// Error ID to indicate the return code indicated an error.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket = "HttpErrorPacket";

        /// <summary>
        /// Error ID to indicate the service reported no server availability.
        /// </summary>
        public static readonly String ErrorId_CharlotteErrorNoServerAvailable = "CharlotteErrorNoServerAvailable";

        /// <summary>
        /// Error ID to indicate the service reported generic error.
        /// </summary>
        public static readonly String ErrorId_CharlotteErrorOther = "CharlotteErrorOther";

        /// <summary>
        /// Error ID to indicate the service reported client version mismatch.
        /// </summary>
        public static readonly String ErrorId_CharlotteErrorVersionMismatch = "CharlotteErrorVersionMismatch";

        /// <summary>
        /// Error ID to indicate the service reported bad request.
        /// </summary>
        public static readonly String ErrorId_CharlotteErrorBadRequest = "CharlotteErrorBadRequest";

        /// <summary>
        /// Error ID to indicate the service reported a server parse error.
        /// </summary>
        public static readonly String ErrorId_CharlotteErrorParserError = "CharlotteErrorParserError";

        /// <summary>
        /// Error ID to indicate the service was temporarily unavailable, etc.
        /// </summary>
        public static readonly String ErrorId_CharlotteErrorServiceUnavailable = "CharlotteErrorServiceUnavailable";

        /// <summary>
        /// Error ID to indicate a Not-found return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket404 = "HttpErrorPacket404";

        /// <summary>
        /// Error ID to indicate a Method-not-allowed return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket405 = "HttpErrorPacket405";

        /// <summary>
        /// Error ID to indicate a Not-acceptable return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket406 = "HttpErrorPacket406";

        /// <summary>
        /// Error ID to indicate a Length-required return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket411 = "HttpErrorPacket411";

        /// <summary>
        /// Error ID to indicate a Conflict return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket409 = "HttpErrorPacket409";

        /// <summary>
        /// Error ID to indicate a Request-entity-too-large return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket413 = "HttpErrorPacket413";

        /// <summary>
        /// Error ID to indicate a Service-unavailable return code.
        /// </summary>
        public static readonly String ErrorId_HttpErrorPacket503 = "HttpErrorPacket503";

        /// <summary>
        /// Error ID to indicate a parser error with a bad XML document.
        /// </summary>
        public static readonly String ErrorId_XmlParserErrorBadXml = "XmlParserErrorBadXml";

        /// <summary>
        /// Error ID to indicate a parser generic error
        /// </summary>
        public static readonly String ErrorId_XmlParserErrorGeneric = "XmlParserErrorGeneric";

        /// <summary>
        /// Error ID to indicate a parser error with a document without a DTD.
        /// </summary>
        public static readonly String ErrorId_XmlParserErrorNoDtd = "XmlParserErrorNoDtd";

        /// <summary>
        /// Error ID to indicate an SSL error when reading from the socket to the XML Service.
        /// </summary>
        public static readonly String ErrorId_ServerReadErrorSsl = "ServerReadErrorSsl";

        /// <summary>
        /// Error ID to indicate an SSL error when setting up the SSL connection to the XML Service.
        /// </summary>
        public static readonly String ErrorId_ConnectionFailedSsl = "ConnectionFailedSsl";

        /// <summary>
        /// Error ID to indicate the XML Service is older than expected.
        /// </summary>
        public static readonly String ErrorId_NFuseServerLowerVersion = "NFuseServerLowerVersion";

        /// <summary>
        /// Error ID to indicate a relay mapping that we could not resolve.
        /// </summary>
        public static readonly String ErrorId_UnknownRelayServer = "UnknownRelayServer";

        /// <summary>
        /// Error ID to indicate an SSL error other than socket-related.
        /// </summary>
        public static readonly String ErrorId_SslErrorGeneralError = "SslErrorGeneralError";
        /// <summary>
        /// IsGeneralSslError also reports true for this SOCKS error.
        /// </summary>
        public static readonly String ErrorId_SocksErrorGeneralError = "SocksErrorGeneralError";

        /// <summary>
        /// Error ID to indicate that the target XML Service does not support the operation requested.
        /// </summary>
        public static readonly String ErrorId_CapabilityNotSupported = "CapabilityNotSupported";

        /// <summary>
        /// The localised message key is this prefix plus the error ID, for example
        /// "WireException.UnknownHost".
        /// </summary>
        private const String MSGPREFIX_WIRE_EXCEPTION = "WireException.";

        /// <summary>
        /// Get the raw error cause returned by the attempt, in case the attempt failed
        /// due to a low-level error message such as a localised Windows error message.
        /// </summary>
        /// <returns>The raw error message.</returns>
        public String RootCauseMessage { get; set; }

        /// <summary>
        /// Get the root cause exception error, in case the attempt failed
        /// due to a low-level error message, such as a low-level exception
        /// raised by the operating System.
        /// </summary>
        public Exception RootCause { get; set; }

        /// <summary>
        /// The root cause trace is appended straight after the base trace. If RootCause was never
        /// thrown, its trace is null and only the label is added.
        /// </summary>
        public override String StackTrace
        {
            get
            {
                String stack = base.StackTrace;
                if (RootCause != null)
                {
                    stack += "Root cause: " + RootCause.StackTrace;
                }
                return stack;
            }
        }

        /// <summary>
        /// Convenience function to see if this error is a generic SSL error.
        /// </summary>
        public Boolean IsGeneralSslError
        {
            // The == operator on strings compares values, so an ID built elsewhere with the same
            // text also matches.
            get { return (ErrorId == ErrorId_SslErrorGeneralError) || (ErrorId == ErrorId_SocksErrorGeneralError); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="errorId">The ID of the error.</param>
        public WireException(String errorId)
            : base(errorId)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="errorId">The ID of the error.</param>
        /// <param name="args">Arguments to be substituted in the error text.</param>
        public WireException(String errorId, params Object[] args)
            : base(errorId, args)
        {
        }

        /// <see cref="XmlClientException.logException"/>
        public void logException(ParsedTransaction transaction)
        {
            // Passes a null status, so slot 1 of the message arguments is empty.
            logException(transaction, null);
        }

        /// <see cref="XmlClientException.logException"/>
        public override void logException(ParsedTransaction transaction, String xmlServiceStatus)
        {
            // Uses the same layout as TransactionStatusException: slots 2 and 3 are left empty,
            // slot 4 is the root cause message, and error arguments start at index 5. With 3
            // arguments the array has 8 slots. No loggable filter applies here, so every wire
            // error is logged.
            Object[] args = new Object[2 + 1 + 1 + 1 + ErrorArguments.Length];
            args[0] = (transaction == null) ? "" : (transaction.RequestUrl
                    + ((RequestClass == null) ? "" : (" [" + RequestClass + "]")));
            args[1] = (xmlServiceStatus == null) ? "" : xmlServiceStatus;
            args[2] = "";
            args[3] = "";
            args[4] = (RootCauseMessage == null) ? "" : RootCauseMessage;
            for (int i = 0; i < ErrorArguments.Length; i++)
            {
                args[5 + i] = ErrorArguments[i];
            }

            String key = MSGPREFIX_WIRE_EXCEPTION + ErrorId;
            String msg = XmlClientLocaliser.GetString(key);
            // If no text exists for the key, the fallback has no placeholders, and String.Format
            // ignores the unused arguments.
            String formattedMsg = String.Format(msg ?? "Unknown error format", args);
            Private.Logging.WingPrivateLogger.LogErrorMessage(formattedMsg);
        }
    }
}
