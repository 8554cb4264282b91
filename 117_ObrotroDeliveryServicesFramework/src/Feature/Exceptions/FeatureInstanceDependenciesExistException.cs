using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a feature instance that can not be removed from the system due to the other feature instances having a dependency on the feature instance.
    /// </summary>
    [Serializable]
    public class FeatureInstanceDependenciesExistException : Exception
    {
        /// <summary>
        /// Key used to set the guids representing the instances that depend on the feature instance in the Data dictionary
        /// </summary>
        private const string GUIDS_KEY = "GuidsKey";

        /// <summary>
        /// Gets or sets the guids representing the instances that depend on the feature instance.
        /// </summary>
        public IEnumerable<Guid> FeatureInstances
        {
            // The value is null when no ids were given, including when the IFeatureInstance
            // constructor receives null.
            get { return Data[GUIDS_KEY] as IEnumerable<Guid>; }
            // The sequence is stored by reference, so later changes to a passed list show up here.
            set { Data[GUIDS_KEY] = value; }
        }
        
        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependenciesExistException class with the dependent instances.
        /// </summary>
        /// <param name="instances">The ids of the features that depends on the instance</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public FeatureInstanceDependenciesExistException(IEnumerable<Guid> instances)
        {
            // Here a null argument is stored as null, while the IFeatureInstance overload skips
            // the assignment altogether.
            FeatureInstances = instances;
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependenciesExistException class with the dependent instances.
        /// </summary>
        /// <param name="instances">The instances that depend on the instance</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1"), SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public FeatureInstanceDependenciesExistException(IEnumerable<IFeatureInstance> instances)
        {
            // A null sequence leaves no Data entry at all, so FeatureInstances reads as null and
            // no exception is thrown.
            if (instances != null)
            {
                // The ids are copied into a new list at construction, so later changes to the
                // instances are not seen. A null element throws NullReferenceException.
                List<Guid> dependantsGuid = new List<Guid>();
                foreach (IFeatureInstance instance in instances)
                {
                    // Instance.Id is read once per element, and duplicates are kept as they are.
                    dependantsGuid.Add(instance.Id);
                }
                // This assigns through the public property, which matches the CA2214 suppression
                // above.
                FeatureInstances = dependantsGuid;
            }
        }
        

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependenciesExistException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureInstanceDependenciesExistException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependenciesExistException class.
        /// </summary>
        public FeatureInstanceDependenciesExistException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependenciesExistException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureInstanceDependenciesExistException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceDependenciesExistException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureInstanceDependenciesExistException(string message, Exception innerException) : base(message, innerException) { }
    }
}
