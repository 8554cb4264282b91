using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    /// <summary>
    /// An exception that signifies that the framework detected an attemp to create a tenant with a name/thumnprint that
    /// is already being used
    /// </summary>
    [Serializable]
    public class DuplicateTenantException : Exception
    {
        
        ///<summary>
        /// Initializes a new instance of the <see cref="DuplicateTenantException"/> class with serialized data.
        ///</summary>
        ///<param name="info">The <see langword="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        ///<param name="context">The <see langword="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected DuplicateTenantException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateTenantException"/> class with a default message
        /// </summary>
        public DuplicateTenantException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateTenantException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        public DuplicateTenantException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateTenantException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        /// <param name="innerException">If this exception wraps another exception provide it here</param>
        public DuplicateTenantException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
