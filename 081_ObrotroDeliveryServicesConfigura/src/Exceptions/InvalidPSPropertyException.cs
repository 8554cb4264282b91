using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Exceptions
{
    /// <summary>
    /// Exception thrown by the Delivery Services PowerShell provider for an invalid property.
    /// </summary>
    [Serializable]
    public class InvalidPSPropertyException : ConfigurationProviderException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <code>InvalidPSPropertyException</code> class.
        /// </summary>
        public InvalidPSPropertyException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <code>InvalidPSPropertyException</code> class.
        /// </summary>
        /// <param name="property">Name of the invalid property</param>
        public InvalidPSPropertyException(string property)
        {
            // This constructor does not pass a message to the base, so the exception's message is
            // the default one.
            Property = property;
        }

        /// <summary>
        /// Initializes a new instance of the <code>InvalidPSPropertyException</code> class.
        /// </summary>
        /// <param name="property">Name of the invalid property</param>
        /// <param name="message">Exception message</param>
        public InvalidPSPropertyException(string property, String message)
            : base(message)
        {
            Property = property;
        }

        /// <summary>
        /// Initializes a new instance of the <code>InvalidPSPropertyException</code> class.
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        /// </summary>
        public InvalidPSPropertyException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <code>InvalidPSPropertyException</code> class.
        /// </summary>
        /// <param name="info">
        /// The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        public InvalidPSPropertyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Name of the property that was rejected. It is not added to the serialized data, so it is
        /// null after deserialization.
        /// </summary>
        public string Property
        {
            get;
            set;
        }

        #endregion
    }
}
