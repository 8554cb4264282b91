using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a registry key was expected in the system, but does not exist.
    /// </summary>
    public class RegistryKeyNotFoundException : Exception
    {
        /// <summary>
        /// Key used to set the registry path in the Data dictionary
        /// </summary>
        private const string REGISTRY_KEY = "RegistryKey";

        /// <summary>
        /// Gets or sets the registry path that could not be found.
        /// </summary>
        public string Key
        {
            // A missing or non-string entry returns null.
            get { return Data[REGISTRY_KEY] as string; }
            // A null key is stored as a null entry and does not throw.
            set { Data[REGISTRY_KEY] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the RegistryKeyNotFoundException class for the specified registry path.
        /// </summary>
        /// <param name="key">The registry path that could not be found.</param>
        public RegistryKeyNotFoundException(string key)
        {
            // The message is left as the base default.
            this.Key = key;
        }


        /// <summary>
        /// Initializes a new instance of the RegistryKeyNotFoundException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected RegistryKeyNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


        /// <summary>
        /// Initializes a new instance of the RegistryKeyNotFoundException class.
        /// </summary>
        public RegistryKeyNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the RegistryKeyNotFoundException class.
        /// </summary>
        /// <param name="key">The registry key not found</param>
        /// <param name="message">A descriptive message</param>
        public RegistryKeyNotFoundException(string key, string message)
            : base(message)
        {
            // Because this overload uses two strings, a call with (message, key) in swapped order
            // compiles, and the key then ends up in Message.
            this.Key = key;
        }

        /// <summary>
        /// Initializes a new instance of the RegistryKeyNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public RegistryKeyNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
