using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// FeatureInstance has a dependency that could not be resolved by our system
    /// </summary>
    [Serializable]
    public class FeatureInstanceDependencyNotFoundException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the Feature class in the Data dictionary
        /// </summary>
        private const string FEATURE_GUID_KEY = "FeatureClass";

        /// <summary>
        /// Gets or sets the guid identifying the class whose dependencies could not be resolved.
        /// </summary>
        public Guid ClassId
        {
            get
            {
                // The key "FeatureClass" matches ClassAlreadyAddedException and
                // ParentNotFoundException. The value is kept as a string like theirs.
                var retVal = Data[FEATURE_GUID_KEY] as string;
                if (retVal == null)
                {
                    // A missing or non-string entry reads as Guid.Empty.
                    return Guid.Empty;
                }

                // An invalid stored string throws FormatException here.
                return new Guid(retVal);
            }
            // This is stored as a string in Data, unlike MissingDependencies.
            set { Data[FEATURE_GUID_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Holds the list of featurelclasses that were expected to have instances, but did not
        /// </summary>
        public IList<Guid> MissingDependencies { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="classId">The Id of the feature class that the dependant failed to be resolved on.</param>
        /// <param name="dependencies">List of classids for which dependant instances were missing.</param>
        public FeatureInstanceDependencyNotFoundException(Guid classId, IList<Guid> dependencies)
        {
            // The class id is stored as a string in Data, but the dependency list goes into an
            // auto-property outside Data.
            this.ClassId = classId;
            // Because this list is a plain property and not a Data entry, the serialization
            // constructor does not restore it. After a round trip it is null, and a null argument
            // also stays null.
            this.MissingDependencies = dependencies;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="classId">The Id of the feature class that the dependant failed to be resolved on.</param>
        /// <param name="message">message from inner exception</param>
        /// <param name="dependencies">List of classids for which dependant instances were missing.</param>
        /// <param name="inner">inner exception</param>
        public FeatureInstanceDependencyNotFoundException(Guid classId, IList<Guid> dependencies, string message, Exception inner)
            : base(message, inner)
        {
            this.ClassId = classId;
            // The message and inner exception are passed to the base class. The id and list are
            // stored the same way as in the two-argument constructor.
            this.MissingDependencies = dependencies;
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependencyNotFoundException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureInstanceDependencyNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependencyNotFoundException class.
        /// </summary>
        public FeatureInstanceDependencyNotFoundException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependencyNotFoundException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureInstanceDependencyNotFoundException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependencyNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureInstanceDependencyNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
