/*
 * Signals use of an authentication client before it is initialized, carrying either a wrapped
 * cause or a fixed default message.
 */
using System;

namespace Obrotro.DeliveryServicesClients.Authentication.Exceptions
{
    public class ExplicitClientNotInitializedException : Exception
    {
        public ExplicitClientNotInitializedException(String message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Wraps a cause with an empty message, so Message stays empty rather than repeating the
        /// inner exception's text.
        /// </summary>
        public ExplicitClientNotInitializedException(Exception exception)
            : base(String.Empty, exception)
        {
        }

        public ExplicitClientNotInitializedException()
            : base("The authentication client has not been initialized")
        {
        }
    }
}
