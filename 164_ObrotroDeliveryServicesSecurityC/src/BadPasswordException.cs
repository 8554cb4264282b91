using System;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Represents an invalid user password exception
    /// </summary>
    public class BadPasswordException : Exception
    {
        /// <summary>
        /// Constructs a <see cref="BadPasswordException"/> object
        /// </summary>
        /// <param name="message">exception message</param>
        public BadPasswordException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadPasswordException"/> object
        /// </summary>
        /// <param name="message">exception message</param>
        /// <param name="innerException">inner exception object</param>
        public BadPasswordException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadPasswordException"/> object
        /// </summary>
        /// <param name="innerException">inner exception object</param>
        public BadPasswordException(Exception innerException)
            : this(string.Empty, innerException)
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadPasswordException"/> object
        /// </summary>
        public BadPasswordException()
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadPasswordException"/> object
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">streaming context</param>
        protected BadPasswordException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
