/*
 * Raised by DestroyTokenResponse when a read or write finds an empty status; deserialization
 * errors are attached as the inner exception.
 */
using System;

using Security = Obrotro.DeliveryServices.Security;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    public class DestroyTokenResponseException : Exception
    {
        public DestroyTokenResponseException()
            : base()
        {
        }

        public DestroyTokenResponseException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
