/*
 * Exception raised when a UPN or SAM account string has the wrong number of '@' or '\' separators,
 * or a blank username, domain or suffix part.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    [Serializable]
    public class InvalidCredentialsFormatException : Exception
    {
        public InvalidCredentialsFormatException()
        {
        }

        public InvalidCredentialsFormatException(string message) : base(message)
        {
        }

        public InvalidCredentialsFormatException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
