using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when an interdependency between two features has been attempted with a referenced feature missing.
    /// </summary>
    [Serializable]
    public class ClassDependencyNotFoundException : Exception
    {
        /// <summary>
        /// Key used to set the guids representing the missing dependent classes in the Data dictionary
        /// </summary>
        private const string MISSING_DEPENDENCIES_KEY = "MissingDependencyGuids";

        /// <summary>
        /// Key used to set the guid representing the feature class in the Data dictionary
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureGuid";

        /// <summary>
        /// Constructor to make it easier to initiate, especially with implementations that take in a list, but only have one value in it.
        /// </summary>
        /// <param name="featureClassId">Guid of the feature class</param>
        /// <param name="featureGuid">Guid of the missing dependency</param>
        public ClassDependencyNotFoundException(Guid featureClassId, Guid featureGuid)
        {
            // The first argument is the class that has the missing dependency and the second is
            // the dependency itself. The order is easy to swap because both are Guids.
            this.FeatureGuid = featureClassId;
            // A single missing id is wrapped in a one-element array, so MissingDependencies is
            // never null for this constructor.
            this.MissingDependencies = new[] { featureGuid };
        }

        /// <summary>
        /// Constructor that takes in the featureClassId and a list of guids that were being depended on that are missing.
        /// </summary>
        /// <param name="featureClassId">Guid of the feature class</param>
        /// <param name="dependencyGuids">List of missing guids</param>
        public ClassDependencyNotFoundException(Guid featureClassId, IEnumerable<Guid> dependencyGuids)
        {
            this.FeatureGuid = featureClassId;
            // The sequence is stored as given, not copied. A lazy query is evaluated on each read,
            // and a null argument makes the getter return null.
            this.MissingDependencies = dependencyGuids;
        }

        /// <summary>
        /// Gets or sets the list of dependencies that could not be found.
        /// </summary>
        public IEnumerable<Guid> MissingDependencies
        {
            // The "as" cast returns null for a missing key or for a value of another type, so
            // callers must check for null.
            get { return Data[MISSING_DEPENDENCIES_KEY] as IEnumerable<Guid>; }
            set { Data[MISSING_DEPENDENCIES_KEY] = value; }
        }

        /// <summary>
        /// Gets or sets the guid of the feature class whose dependencies are missing.
        /// </summary>
        public Guid FeatureGuid
        {
            get
            {
                // Unlike the sibling exceptions, this Guid is boxed in Data and not stored as a
                // string. A string value here reads as Guid.Empty.
                var value = Data[FEATURE_GUID_KEY];
                return value is Guid ? (Guid)value : Guid.Empty;
            }
            // Kept as a boxed Guid, so the getter's type test must stay in step with this setter.
            set { Data[FEATURE_GUID_KEY] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ClassDependencyNotFoundException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected ClassDependencyNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the ClassDependencyNotFoundException class.
        /// </summary>
        public ClassDependencyNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the ClassDependencyNotFoundException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ClassDependencyNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ClassDependencyNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ClassDependencyNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
