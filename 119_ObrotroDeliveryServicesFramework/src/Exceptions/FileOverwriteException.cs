/*
 * Defines an exception for a file overwrite that stores its source and target paths in the base
 * exception's Data dictionary instead of in fields, so the paths travel with the exception's
 * standard data.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class FileOverwriteException : Exception
    {
        private const string SOURCE_KEY = "SourceFile";
        private const string TARGET_KEY = "TargetFile";

        public string SourceFile
        {
            get
            {
                // Reads back as null when the key was never set or holds a value that is not a
                // string.
                return Data[SOURCE_KEY] as string;
            }
            set
            {
                Data[SOURCE_KEY] = value;
            }
        }

        public string TargetFile
        {
            get
            {
                return Data[TARGET_KEY] as string;
            }
            set
            {
                Data[TARGET_KEY] = value;
            }
        }

        /// <summary>
        /// Deserialization constructor: the base class restores Message and Data, which brings back
        /// SourceFile and TargetFile with no extra code here.
        /// </summary>
        protected FileOverwriteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public FileOverwriteException()
        {
        }

        public FileOverwriteException(string message)
            : base(message)
        {
        }

        public FileOverwriteException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
