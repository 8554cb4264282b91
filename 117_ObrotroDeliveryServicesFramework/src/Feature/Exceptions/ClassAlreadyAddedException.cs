using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when attempting to create a feature class, but it already exists
    /// </summary>
    [Serializable]
    public class ClassAlreadyAddedException : Exception
    {
        /// <summary>
        /// Key used to set the guid representing the Feature class in the Data dictionary
        /// </summary>
        private const string FEATURE_CLASS_KEY = "FeatureClass";

        /// <summary>
        /// Gets or sets the guid identifying the class that already exists.
        /// </summary>
        public Guid ClassId
        {
            get
            {
                // The Guid is kept as a string in Data, so a missing or non-string entry reads as
                // Guid.Empty instead of throwing.
                var retVal = Data[FEATURE_CLASS_KEY] as string;
                if (retVal == null)
                {
                    return Guid.Empty;
                }

                // A string stored directly in Data that is not in Guid format makes this throw
                // FormatException.
                return new Guid(retVal);
            }
            // Stored as a string so the Data entry holds a plain serializable value. Guid.Empty
            // round-trips as "00000000-0000-0000-0000-000000000000".
            set { Data[FEATURE_CLASS_KEY] = value.ToString(); }
        }

        /// <summary>
        /// Initializes a new instance of the ClassAlreadyAddedException class for the specified class.
        /// </summary>
        /// <param name="classId">The id of the class that failed to be created</param>
        public ClassAlreadyAddedException(Guid classId)
        {
            // The parameterless base constructor is used, so Message is the framework default and
            // the id is reached only through ClassId or Data.
            this.ClassId = classId;
        }


        /// <summary>
        /// Initializes a new instance of the ClassAlreadyAddedException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected ClassAlreadyAddedException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }


        /// <summary>
        /// Initializes a new instance of the ClassAlreadyAddedException class.
        /// </summary>
        public ClassAlreadyAddedException() { }

        /// <summary>
        /// Initializes a new instance of the ClassAlreadyAddedException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ClassAlreadyAddedException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ClassAlreadyAddedException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ClassAlreadyAddedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
