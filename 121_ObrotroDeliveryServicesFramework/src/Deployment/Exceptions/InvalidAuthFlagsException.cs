/*
 * Exception that carries an authentication flags value in its Data dictionary under the key
 * AuthFlags, so the value travels with Data rather than a field. Besides the standard
 * constructors, two constructors store the flags value directly.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions
{
    public class InvalidAuthFlagsException : Exception
    {
        private const string AUTH_FLAGS_KEY = "AuthFlags";

        public long AuthFlags
        {
            // The getter unboxes the stored entry, so it expects a long to have been stored first,
            // either by the setter or by a constructor that takes authFlags.
            get { return (long) this.Data[AUTH_FLAGS_KEY]; }
            set { this.Data[AUTH_FLAGS_KEY] = value; }
        }

        /// <summary>
        /// Passing "" to the base constructor gives the exception an empty message.
        /// </summary>
        public InvalidAuthFlagsException(long authFlags) : base("")
        {
            this.AuthFlags = authFlags;
        }

        public InvalidAuthFlagsException(string message, long authFlags) : base(message)
        { 
            this.AuthFlags = authFlags;
        }

        protected InvalidAuthFlagsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InvalidAuthFlagsException()
        {
        }

        public InvalidAuthFlagsException(string message)
            : base(message)
        {
        }

        public InvalidAuthFlagsException(string message, Exception innerException) : 
            base(message, innerException)
        {
        }
    }
}
