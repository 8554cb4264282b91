using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a feature class that can not be removed from the system due to the other featere classes and possibly instances having a dependency on the feature class.
    /// </summary>
    [Serializable]
    public class FeatureDependenciesExistException : Exception
    {
        /// <summary>
        /// Key used to set the guids representing the classes that depends on the feature class in the Data dictionary
        /// </summary>
        private const string GUIDS_KEY = "GuidsKey";

        /// <summary>
        /// Gets or sets the guids representing the classes that depends on the feature class.
        /// </summary>
        public IEnumerable<Guid> FeatureClasses
        {
            // The "as" cast gives null when the key is absent, for example after the parameterless
            // constructor, so callers must check for null.
            get { return Data[GUIDS_KEY] as IEnumerable<Guid>; }
            // The sequence is stored unchanged. A deferred query is held as is and may not
            // serialize, and it is re-evaluated on every read.
            set { Data[GUIDS_KEY] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the FeatureDependenciesExistException class with the dependent feature classes.
        /// </summary>
        /// <param name="featureClasses">The ids of the features that depends on the feature</param>
        public FeatureDependenciesExistException(IEnumerable<Guid> featureClasses)
        {
            // The key "GuidsKey" is also used by FeatureInstanceDependenciesExistException. That
            // is harmless, since each exception has its own Data.
            this.FeatureClasses = featureClasses;
        }


        /// <summary>
        /// Initializes a new instance of the FeatureDependenciesExistException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureDependenciesExistException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


        /// <summary>
        /// Initializes a new instance of the FeatureDependenciesExistException class.
        /// </summary>
        public FeatureDependenciesExistException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureDependenciesExistException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureDependenciesExistException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureDependenciesExistException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureDependenciesExistException(string message, Exception innerException) : base(message, innerException) { }
    }
}
