using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant.Exceptions
{
    /// <summary>
    /// An exception that indicates that a request is attempting to perform an operation on a server that has not been
    /// configured with a <see cref="Framework.Enums.DeploymentMode"/> of <see cref="Framework.Enums.DeploymentMode.MultipleTenant"/>
    /// </summary>
    [Serializable]
    public class MultipleTenancyModeRequiredException : Exception
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="MultipleTenancyModeRequiredException"/> class with serialized data.
        ///</summary>
        ///<param name="info">The <see langword="SerializationInfo"/> that holds the serialized object data about the exception being thrown. </param>
        ///<param name="context">The <see langword="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected MultipleTenancyModeRequiredException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleTenancyModeRequiredException"/> class with a default message
        /// </summary>
        public MultipleTenancyModeRequiredException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleTenancyModeRequiredException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        public MultipleTenancyModeRequiredException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleTenancyModeRequiredException"/> class with a default message
        /// </summary>
        /// <param name="message">The exception message that this instance holds</param>
        /// <param name="innerException">If this exception wraps another exception provide it here</param>
        public MultipleTenancyModeRequiredException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
