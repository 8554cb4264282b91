/*
 * Thrown when a has-password claim lacks any of its three wallet properties or holds an expiry
 * that does not parse; the constructors only forward their arguments to Exception.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    using System;
    using System.Runtime.Serialization;

    public class PasswordClaimInvalidException : Exception
    {
        public PasswordClaimInvalidException()
        {
        }

        public PasswordClaimInvalidException(string message) : base(message)
        {
        }

        public PasswordClaimInvalidException(string message, Exception exception) : base(message, exception)
        {
        }

        public PasswordClaimInvalidException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
