using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    /// <summary>
    /// Indicates that the data in the version 2 XML files have been modified and the framework
    /// needs to be refreshed to reflect the updated configuration data.
    /// </summary>
    [Serializable]
    public class StaleDataException : Exception
    {
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpcondesigningexceptions.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp

        protected StaleDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Signals that the stored configuration changed after it was read, so callers must reload
        /// before retrying.
        /// </summary>
        public StaleDataException()
        { }

        public StaleDataException(string message)
            : base(message)
        { }

        /// <summary>
        /// Use this overload to keep the underlying I/O failure as the inner exception.
        /// </summary>
        public StaleDataException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
