/*
 * Exception with the standard constructors (default, message, message plus inner, serialization)
 * and no extra data; each one only passes its arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    public class AspNetNotAvailableException : Exception
    {
        protected AspNetNotAvailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public AspNetNotAvailableException()
        {
        }

        public AspNetNotAvailableException(string message)
            : base(message)
        {
        }

        public AspNetNotAvailableException(string message, Exception innerException) : 
            base(message, innerException)
        {
        }
    }
}
