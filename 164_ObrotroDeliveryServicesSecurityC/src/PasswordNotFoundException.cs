/*
 * Thrown by the wallet proxy when the service returns no entry for a claim's wallet reference; the
 * constructors only forward their arguments to Exception.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    using System;
    using System.Runtime.Serialization;

    public class PasswordNotFoundException : Exception
    {
        public PasswordNotFoundException()
        {
        }

        public PasswordNotFoundException(string message) : base(message)
        {
        }

        public PasswordNotFoundException(string message, Exception exception) : base(message, exception)
        {
        }

        public PasswordNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
