using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a feature class can not be found.
    /// </summary>
    [Serializable]
    public class FeatureClassNotFoundException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the Feature class in the Data dictionary
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        /// <summary>
        /// Gets or sets the guid identifying the class that could not be found.
        /// </summary>
        public Guid FeatureId
        {
            get
            {
                // A missing key or a non-string value returns Guid.Empty and does not throw.
                var retVal = Data[FEATURE_GUID_KEY] as string;
                if (retVal == null)
                {
                    return Guid.Empty;
                }

                // This throws FormatException if something other than this setter stored an
                // invalid string under the same key.
                return new Guid(retVal);
            }
            // The value is stored as a string. The getter parses it back, so both must keep the
            // same representation.
            set { Data[FEATURE_GUID_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Initializes a new instance of the FeatureClassNotFoundException class for the specified feature.
        /// </summary>
        /// <param name="featureId">The ID of the feature whos state was queried.</param>
        public FeatureClassNotFoundException(Guid featureId)
        {
            this.FeatureId = featureId;
        }


        /// <summary>
        /// Initializes a new instance of the FeatureClassNotFoundException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureClassNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


        /// <summary>
        /// Initializes a new instance of the FeatureClassNotFoundException class.
        /// </summary>
        public FeatureClassNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureClassNotFoundException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureClassNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureClassNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureClassNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
