/*
 * Raised by RequestTokenResponseFactory's constructor when the RequestToken it receives reports
 * that it is invalid.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    public class RequestTokenException : Exception
    {
        public RequestTokenException()
            : base()
        {
        }

        public RequestTokenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
