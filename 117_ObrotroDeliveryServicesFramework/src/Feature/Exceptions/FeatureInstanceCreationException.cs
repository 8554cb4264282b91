using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Feature.Exceptions
{
    /// <summary>
    /// FeatureInstanceCreationException
    /// </summary>
    [Serializable]
    public class FeatureInstanceCreationException : Exception
    {
        /// <summary>
        /// Key used to set the Assembly Name in the Data dictionary
        /// </summary>
        private const string ASSEMBLY_KEY = "Assembly";

        /// <summary>
        /// Key used to set the Type Name in the Data dictionary
        /// </summary>
        private const string TYPE_KEY = "Type";

        /// <summary>
        /// Gets or sets the Assembly that contained the Invalid Type
        /// </summary>
        public string Assembly
        {
            // A missing or non-string entry returns null. Nothing sets this in a constructor, so
            // callers assign it after construction.
            get { return Data[ASSEMBLY_KEY] as string; }
            // Exception.Data accepts a null value, so this never fails. The entry is simply stored
            // as null.
            set { Data[ASSEMBLY_KEY] = value; }
        }

        /// <summary>
        /// Gets or sets the Type the Could Not Be Instantiated.
        /// </summary>
        public string Type
        {
            // This has the same null-on-missing behaviour as Assembly. The property name Type
            // hides System.Type inside this class.
            get { return Data[TYPE_KEY] as string; }
            // The type name is stored as text, so it stays readable after the exception is
            // serialized.
            set { Data[TYPE_KEY] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceCreationException class with a serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected FeatureInstanceCreationException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceCreationException class.
        /// </summary>
        public FeatureInstanceCreationException() { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceCreationException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FeatureInstanceCreationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the FeatureInstanceCreationException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public FeatureInstanceCreationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
