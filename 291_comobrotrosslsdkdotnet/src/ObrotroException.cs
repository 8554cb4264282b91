using System;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Failure of the SSL toolkit, identified by an error code; the message names the code and the
    /// values (certificate names, lengths, oids) that the thrower passed.
    /// </summary>
    public class ObrotroException : Exception
    {
        public enum ErrorCode
        {
            SSL_STATUS_CERTIFICATE_EXPIRED,
            SSL_STATUS_CERTIFICATE_NOT_YET_VALID,
            SSL_STATUS_CHAIN_TOO_LONG,
            SSL_STATUS_INVALID_COMMON_NAME,
            SSL_STATUS_KEY_TOO_SMALL,
            SSL_STATUS_NOT_CORRECT_CONSTRAINTS,
            SSL_STATUS_NOT_CORRECT_ENH_KEY_USAGE,
            SSL_STATUS_NOT_CORRECT_KEY_USAGE,
            SSL_STATUS_TOO_MANY_ABOVE_US,
            SSL_STATUS_TRUST_CHAIN_FAILURE,
            SSL_STATUS_UNRECOGNIZED_CRITICAL_EXTENSION,
            SSL_STATUS_WRONG_TYPE
        }

        public ObrotroException(ErrorCode code, params object[] args)
            : base(code + ": " + string.Join(", ", args))
        {
            Code = code;
            Args = args;
        }

        public ErrorCode Code { get; private set; }

        /// <summary>
        /// The values that the thrower passed with the code, in its order.
        /// </summary>
        public object[] Args { get; private set; }
    }
}
