using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// FeatureInstanceHasChildrenException
    /// </summary>
    [Serializable]
    public class FeatureInstanceHasChildrenException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the Feature instance in the Data dictionary
        /// </summary>
        private const string FEATURE_INSTANCE_KEY = "FeatureInstance";

        /// <summary>
        /// Gets or sets the guid identifying the instance that has children.
        /// </summary>
        public Guid InstanceId
        {
            get
            {
                // A missing or non-string entry returns Guid.Empty.
                var retVal = Data[FEATURE_INSTANCE_KEY] as string;
                if (retVal == null)
                {
                    return Guid.Empty;
                }

                // A string under this key that is not a Guid throws FormatException.
                return new Guid(retVal);
            }
            // Stored as a string to match the parsing in the getter.
            set { Data[FEATURE_INSTANCE_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceHasChildrenException class for the specified instance.
        /// </summary>
        /// <param name="instanceId">The id of the instance that did have children.</param>
        public FeatureInstanceHasChildrenException(Guid instanceId)
        {
            // Base Message stays the default text. The instance id is reachable only through
            // InstanceId or Data.
            this.InstanceId = instanceId;
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceHasChildrenException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureInstanceHasChildrenException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceHasChildrenException class.
        /// </summary>
        public FeatureInstanceHasChildrenException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceHasChildrenException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureInstanceHasChildrenException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceHasChildrenException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureInstanceHasChildrenException(string message, Exception innerException) : base(message, innerException) { }
    }
}
