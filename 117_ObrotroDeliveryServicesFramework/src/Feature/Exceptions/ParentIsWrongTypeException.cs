using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a parent is specified to a featureclass and is of the incorrect class.
    /// </summary>
    [Serializable]
    public class ParentIsWrongTypeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the ParentIsWrongTypeException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected ParentIsWrongTypeException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the ParentIsWrongTypeException class.
        /// </summary>
        public ParentIsWrongTypeException() { }

        /// <summary>
        /// Initializes a new instance of the ParentIsWrongTypeException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ParentIsWrongTypeException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ParentIsWrongTypeException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public ParentIsWrongTypeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
