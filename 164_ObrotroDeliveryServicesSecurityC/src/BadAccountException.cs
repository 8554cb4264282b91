using System;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations
{
    /// <summary>
    /// Represents an invalid user account exception
    /// </summary>
    public class BadAccountException : Exception
    {
        /// <summary>
        /// Constructs a <see cref="BadAccountException"/> object
        /// </summary>
        /// <param name="message">exception message</param>
        public BadAccountException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadAccountException"/> object
        /// </summary>
        /// <param name="message">exception message</param>
        /// <param name="innerException">inner exception object</param>
        public BadAccountException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadAccountException"/> object
        /// </summary>
        /// <param name="innerException">inner exception object</param>
        public BadAccountException(Exception innerException)
            : this(string.Empty, innerException)
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadAccountException"/> object
        /// </summary>
        public BadAccountException()
        {
        }

        /// <summary>
        /// Constructs a <see cref="BadAccountException"/> object
        /// </summary>
        /// <param name="info">serialization info</param>
        /// <param name="context">streaming context</param>
        protected BadAccountException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
