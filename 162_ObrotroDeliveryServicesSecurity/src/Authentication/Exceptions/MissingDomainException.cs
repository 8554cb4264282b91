/*
 * Exception that UserInfo.Parse throws when a bare username comes with neither a domain nor a
 * default domain to build a SAM account from.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Authentication.Exceptions
{
    [Serializable]
    public class MissingDomainException : Exception
    {
        public MissingDomainException()
        {
        }

        public MissingDomainException(string message) : base(message)
        {
        }

        public MissingDomainException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
