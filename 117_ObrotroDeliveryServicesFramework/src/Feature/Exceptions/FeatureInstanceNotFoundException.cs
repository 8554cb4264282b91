using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a feature instance is attempted to be retrieved that does not exist or does not meet the criteria specified to be visible.
    /// </summary>
    [Serializable]
    public class FeatureInstanceNotFoundException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the Feature instance in the Data dictionary
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        /// <summary>
        /// Gets or sets the guid identifying the instance that could not be found.
        /// </summary>
        public Guid InstanceId
        {
            get
            {
                // The key "FeatureGuid" is shared with FeatureClassNotFoundException, though here
                // it holds an instance id.
                var retVal = Data[FEATURE_GUID_KEY] as string;
                if (retVal == null)
                {
                    // A missing or non-string entry yields Guid.Empty, so Empty also means no id
                    // was set.
                    return Guid.Empty;
                }

                // An invalid stored string throws FormatException.
                return new Guid(retVal);
            }
            // Stored as a string, to be parsed back by the getter.
            set { Data[FEATURE_GUID_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceNotFoundException class for the specified instance.
        /// </summary>
        /// <param name="instanceId">The ID of the instance that did not exist.</param>
        public FeatureInstanceNotFoundException(Guid instanceId)
        {
            // The message is left as the base default.
            this.InstanceId = instanceId;
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceNotFoundException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureInstanceNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceNotFoundException class.
        /// </summary>
        public FeatureInstanceNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceNotFoundException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureInstanceNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureInstanceNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
