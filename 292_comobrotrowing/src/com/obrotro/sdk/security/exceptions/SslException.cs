using System;
using System.IO;

namespace com.obrotro.sdk.security.exceptions
{
    /// <summary>
    /// An SSL connection could not be set up: the handshake failed or the server's certificate
    /// did not pass a check. The message is already localized.
    /// </summary>
    public class SslException : IOException
    {
        public SslException(String localizedMessage, Exception cause)
            : base(localizedMessage, cause)
        {
        }

        public virtual String getLocalizedMessage()
        {
            return Message;
        }
    }
}
