using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when an invalid root interdependency is specified; for example when two different classes depend on each other.
    /// </summary>
    [Serializable]
    public class InvalidRootDependencyException : Exception
    {
        /// <summary>
        /// Key used to set the name of a Feature associated with this exception in the Data dictionary
        /// </summary>
        public const string FeatureNameKey = "FeatureName";

        /// <summary>
        /// Gets or sets the root ClassName the code has referenced
        /// </summary>
        public string ClassName
        {
            // The hard cast throws InvalidCastException if some other code stored a non-string
            // under "FeatureName". A missing key yields null, because Exception.Data returns null
            // for absent keys.
            get { return (string)Data[FeatureNameKey]; }
            // The value lives in Exception.Data instead of a field, so it travels with the
            // exception through serialization without a GetObjectData override.
            set { Data[FeatureNameKey] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the InvalidRootDependencyException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected InvalidRootDependencyException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the InvalidRootDependencyException class.
        /// </summary>
        public InvalidRootDependencyException() { }

        /// <summary>
        /// Initializes a new instance of the InvalidRootDependencyException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidRootDependencyException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the InvalidRootDependencyException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public InvalidRootDependencyException(string message, Exception innerException) : base(message, innerException) { }
    }
}
