/*
 * Exception for a folder that is to be created but already exists with content; the folder's name
 * is kept in Data, so it is serialized with the exception without a custom GetObjectData.
 */
using System;

using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// A folder that is to be created already exists and is not empty.
    /// </summary>
    [Serializable]
    public class DirectoryAlreadyExistsException : Exception
    {
        private const string DirectoryNameKey = "DirectoryName";

        public string DirectoryName
        {
            // Null when no name was set or the stored value is not a string.
            get { return Data[DirectoryNameKey] as string; }
            set { Data[DirectoryNameKey] = value; }
        }

        protected DirectoryAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public DirectoryAlreadyExistsException() { }

        public DirectoryAlreadyExistsException(string message) : base(message) { }

        public DirectoryAlreadyExistsException(string message, Exception innerException) : base(message, innerException) { }
    }
}
