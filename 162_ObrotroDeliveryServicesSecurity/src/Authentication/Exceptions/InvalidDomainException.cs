/*
 * Exception raised when an account names the local-machine domain ".", which UserInfo rejects both
 * in SAM strings and in Parse.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    [Serializable]
    public class InvalidDomainException : Exception
    {
        public InvalidDomainException()
        {
        }

        public InvalidDomainException(string message) : base(message)
        {
        }

        public InvalidDomainException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
