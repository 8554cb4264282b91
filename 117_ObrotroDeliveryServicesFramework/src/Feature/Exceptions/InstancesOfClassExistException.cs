using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a class can not be removed due to there being feature instances of this class type.
    /// </summary>
    [Serializable]
    public class InstancesOfClassExistException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the Feature class in the Data dictionary
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        /// <summary>
        /// Gets or sets the guid identifying the class that could not be removed.
        /// </summary>
        public Guid FeatureId
        {
            get
            {
                // A missing or non-string entry returns Guid.Empty.
                var retVal = Data[FEATURE_GUID_KEY] as string;
                if (retVal == null)
                {
                    return Guid.Empty;
                }

                // An invalid string throws FormatException.
                return new Guid(retVal);
            }
            // The Guid is kept as a string in Data, the same as in the other id-bearing
            // exceptions.
            set { Data[FEATURE_GUID_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Initializes a new instance of the InstancesOfClassExistException class for the specified class.
        /// </summary>
        /// <param name="featureId">the class ID that could not be removed</param>
        public InstancesOfClassExistException(Guid featureId)
        {
            // No message is set, so the base default is used.
            this.FeatureId = featureId;
        }

        /// <summary>
        /// Initializes a new instance of the InstancesOfClassExistException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected InstancesOfClassExistException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the InstancesOfClassExistException class.
        /// </summary>
        public InstancesOfClassExistException() { }

        /// <summary>
        /// Initializes a new instance of the InstancesOfClassExistException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InstancesOfClassExistException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the InstancesOfClassExistException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public InstancesOfClassExistException(string message, Exception innerException) : base(message, innerException) { }
    }
}
