/*
 * Raised when a token response fails IsValid on write or read, or when its XML cannot be
 * deserialized, with the serializer error as inner exception.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    public class RequestTokenResponseException : Exception
    {
        public RequestTokenResponseException()
            : base()
        {
        }

        public RequestTokenResponseException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
