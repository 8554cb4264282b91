using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    /// <summary>
    /// An exception that signifies that an operation could not be completed since the requested tenant was not found
    /// </summary>
    [Serializable]
    public class TenantNotFoundException : Exception
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="TenantNotFoundException"/> class with serialized data.
        ///</summary>
        ///<param name="info">The <see langword="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        ///<param name="context">The <see langword="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected TenantNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantNotFoundException"/> class with a default message
        /// </summary>
        public TenantNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantNotFoundException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        public TenantNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantNotFoundException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        /// <param name="innerException">If this exception wraps another exception provide it here</param>
        public TenantNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
