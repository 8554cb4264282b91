using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    /// <summary>
    /// An exception that indicates that an operation cannot continue since a Tenant is bound to the instance
    /// </summary>
    [Serializable]
    public class TenantOwnsInstancesException : Exception
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="TenantOwnsInstancesException"/> class with serialized data.
        ///</summary>
        ///<param name="info">The <see langword="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        ///<param name="context">The <see langword="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected TenantOwnsInstancesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantOwnsInstancesException"/> class with a default message
        /// </summary>
        public TenantOwnsInstancesException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantOwnsInstancesException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        public TenantOwnsInstancesException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantOwnsInstancesException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        /// <param name="innerException">If this exception wraps another exception provide it here</param>
        public TenantOwnsInstancesException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
