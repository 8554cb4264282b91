using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a parent can not be found in the feature framework.
    /// </summary>
    [Serializable]
    public class ParentNotFoundException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the parent in the Data dictionary
        /// </summary>
        private const string FEATURE_CLASS_KEY = "FeatureClass";

        /// <summary>
        /// Gets or sets the guid identifying the parent that could not be found.
        /// </summary>
        public Guid ParentId
        {
            get
            {
                // The value is read as a string. The key "FeatureClass" is the same one used for
                // class ids elsewhere, even though this holds a parent id.
                var retVal = Data[FEATURE_CLASS_KEY] as string;
                if (retVal == null)
                {
                    // There is no constructor taking an id, so unless ParentId is set afterwards
                    // this returns Guid.Empty.
                    return Guid.Empty;
                }

                // An invalid string throws FormatException.
                return new Guid(retVal);
            }
            // Stored as a string for the getter to parse back.
            set { Data[FEATURE_CLASS_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Initializes a new instance of the ParentNotFoundException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected ParentNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the ParentNotFoundException class.
        /// </summary>
        public ParentNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the ParentNotFoundException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ParentNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ParentNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ParentNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
