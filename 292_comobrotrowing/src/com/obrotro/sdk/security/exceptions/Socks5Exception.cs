/*
 * Reports a SOCKS5 failure as an IOException that carries a numeric error code and, optionally,
 * the exception that caused it. The localised message prefers the wrapped exception's message and
 * falls back to the error number. ToString and getMessage both lead to that text. StackTrace adds
 * the wrapped exception's trace after the exception's own trace.
 */
using System;
using System.IO;

using com.obrotro.sdk.security.socks;

namespace com.obrotro.sdk.security.exceptions
{
    public class Socks5Exception : IOException
    {
        protected static readonly String LOCALIZED_STRINGS = "ssl_strings";
        private static readonly String CAUSE_PREFIX = "Caused by: ";

        /// <summary>
        /// The error codes run from 0 to 11 and are stored in the error field through the
        /// constructor.
        /// </summary>
        public static readonly int UNKNOWN_ERROR = 0;
        public static readonly int GENERAL_SERVER_FAILURE = 1;
        public static readonly int RULESET_PROHIBITS = 2;
        public static readonly int NETWORK_UNREACHABLE = 3;
        public static readonly int HOST_UNREACHABLE = 4;
        public static readonly int CONNECTION_REFUSED = 5;
        public static readonly int TTL_EXPIRED = 6;
        public static readonly int UNSUPPORTED_COMMAND = 7;
        public static readonly int UNSUPPORTED_ADDRESS_TYPE = 8;
        public static readonly int BAD_SOCKET_SUPPLIED = 9;
        public static readonly int PROXY_UNABLE_TO_COMPLY = 10;
        public static readonly int PREMATURE_EOF = 11;

        private Exception wrappedException;
        private int error;

        /// <summary>
        /// A wrapped exception can be set after construction, and it changes both the message and
        /// the stack trace.
        /// </summary>
        public void setWrappedException(Exception e)
        {
            this.wrappedException = e;
        }

        public virtual String getErrorMessageCode()
        {
            return "socks5Exception.failed";
        }

        /// <summary>
        /// When an exception is wrapped, its Message wins. Otherwise the code shows as decimal
        /// text, so error 5 becomes "5".
        /// </summary>
        public virtual String getInternalErrorMessage()
        {
            if (wrappedException != null)
            {
                return wrappedException.Message;
            }
            return error.ToString();
        }

        /// <summary>
        /// Subclasses override this to pick a different template, and ToString and getMessage
        /// follow that override.
        /// </summary>
        public virtual String getLocalizedMessage()
        {
            return Socks5Localiser.GetSocks5FailedMessage(getInternalErrorMessage());
        }

        public override String ToString()
        {
            return getLocalizedMessage();
        }

        public String getMessage()
        {
            return getLocalizedMessage();
        }

        public int getError()
        {
            return error;
        }

        /// <summary>
        /// The cause's trace is joined straight after the "Caused by: " prefix. When there is no
        /// wrapped exception, only the base trace is returned.
        /// </summary>
        public override String StackTrace
        {
            get
            {
                String stackTrace = base.StackTrace;
                if (wrappedException != null)
                {
                    stackTrace = stackTrace + Socks5Exception.CAUSE_PREFIX + wrappedException.StackTrace;
                }
                return stackTrace;
            }
        }

        public Socks5Exception(int error)
        {
            this.error = error;
        }
    }
}
