/*
 * Raised by DestroyToken when a read or write finds an empty token, or when its XML cannot be
 * deserialized.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    public class DestroyTokenException : Exception
    {
        public DestroyTokenException()
            : base()
        {
        }

        public DestroyTokenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
