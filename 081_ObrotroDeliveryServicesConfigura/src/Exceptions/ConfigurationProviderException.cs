using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Exceptions
{
    /// <summary>
    /// Exception type for exceptions thrown by Delivery Services PowerShell provider.
    /// </summary>
    [Serializable]
    public class ConfigurationProviderException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <code>ConfigurationProviderException</code> class.
        /// </summary>
        public ConfigurationProviderException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <code>ConfigurationProviderException</code> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ConfigurationProviderException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <code>ConfigurationProviderException</code> class.
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        /// </summary>
        public ConfigurationProviderException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <code>ConfigurationProviderException</code> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        public ConfigurationProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}
