// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Defines the CannotGetExclusiveAccessException type.
// </summary>
// --------------------------------------------------------------------------------------------------------------------

namespace Obrotro.DeliveryServices.Framework.Utilities.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The cannot get exclusive access exception.
    /// </summary>
    [Serializable()]
    public class CannotGetExclusiveAccessException : Exception
    {
        /// <summary>
        /// Values are kept in Exception.Data, not in fields. Data is carried along by the base
        /// serialization constructor, so no extra serialization code is needed.
        /// </summary>
        private const string FileNameKey = "FileName";

        private const string FolderNameKey = "FolderName";

        public string FileName
        {
            get
            {
                // If no name was set, or the stored value is not a string, this returns null.
                return this.Data[FileNameKey] as string;
            }

            set
            {
                this.Data[FileNameKey] = value;
            }
        }

        public string FolderName
        {
            get
            {
                return this.Data[FolderNameKey] as string;
            }

            set
            {
                this.Data[FolderNameKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CannotGetExclusiveAccessException"/> class.
        /// </summary>
        /// <param name="info">
        /// The info.
        /// </param>
        /// <param name="context">
        /// The context.
        /// </param>
        protected CannotGetExclusiveAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CannotGetExclusiveAccessException"/> class.
        /// </summary>
        public CannotGetExclusiveAccessException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CannotGetExclusiveAccessException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public CannotGetExclusiveAccessException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CannotGetExclusiveAccessException"/> class.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <param name="innerException">
        /// The inner exception.
        /// </param>
        public CannotGetExclusiveAccessException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
