using System;
using System.Runtime.Serialization;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    /// <summary>
    /// A serialization constructor is kept so the exception can cross AppDomain or remoting
    /// boundaries.
    /// </summary>
    [Serializable]
    public class TenantException : Exception
    {
        /// <summary>
        /// Needed for the [Serializable] contract. Base state is restored by Exception.
        /// </summary>
        protected TenantException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantException" /> class.
        /// </summary>
        public TenantException ()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public TenantException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TenantException" /> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public TenantException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
