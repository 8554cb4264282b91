/*
 * Exception type for an invalid token. Its constructors only forward to Exception, and the one
 * taking just an inner exception gives an empty message.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    using System;
    using System.Runtime.Serialization;

    public class InvalidTokenException : Exception
    {
        public InvalidTokenException(String message) : base(message) { }

        public InvalidTokenException(String message, Exception innerException) : base(message, innerException) { }

        public InvalidTokenException(Exception innerException) : base(String.Empty, innerException) { }

        public InvalidTokenException() { }

        /// <summary>
        /// Serialization constructor; it is protected, unlike those of the sibling exception types.
        /// </summary>
        protected InvalidTokenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
