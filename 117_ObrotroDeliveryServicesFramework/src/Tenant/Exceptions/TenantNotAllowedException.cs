using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    /// <summary>
    /// An exception that signifies that a Tenant is not allowed to be using a particular resource
    /// </summary>
    [Serializable]
    public class TenantNotAllowedException : Exception
    {
        
        ///<summary>
        /// Initializes a new instance of the <see cref="TenantNotAllowedException"/> class with serialized data.
        ///</summary>
        ///<param name="info">The <see langword="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        ///<param name="context">The <see langword="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected TenantNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantNotAllowedException"/> class with a default message
        /// </summary>
        public TenantNotAllowedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantNotAllowedException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        public TenantNotAllowedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantNotAllowedException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        /// <param name="innerException">If this exception wraps another exception provide it here</param>
        public TenantNotAllowedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
