using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    /// <summary>
    /// Exception class for the FeatureDTO and its helper classes.
    /// </summary>
    [Serializable]
    public class FeaturesDTOException : Exception
    {
        /// <summary>
        /// Creates a new instance of FeaturesDTOException.
        /// </summary>
        public FeaturesDTOException()
            : base()
        {

        }

        /// <summary>
        /// Creates a new instance of FeaturesDTOException.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public FeaturesDTOException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Creates a new instance of FeaturesDTOException.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception.</param>
        public FeaturesDTOException(string message, Exception innerException)
            : base(message, innerException)
        {

        }

        /// <summary>
        /// Creates a new instance of FeaturesDTOException.
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Serializations context.</param>
        /// </summary>
        protected FeaturesDTOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Serializable for the same reason as FeaturesDTOException: all four standard constructors are
    /// provided.
    /// </summary>
    [Serializable]
    public class StaleDataException : Exception
    {
        public StaleDataException() : base()
        {
            
        }
        public StaleDataException( string message ) : base(message)
        {
            
        }

        public StaleDataException( string message, Exception innerException ) : base(message, innerException)
        {
            
        }

        /// <summary>
        /// Needed by the runtime when this exception is deserialized.
        /// </summary>
        protected StaleDataException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
    }
}
