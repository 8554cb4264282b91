using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    /// <summary>
    /// Indicates that the DTO contains invalid Features data.
    /// </summary>
    [Serializable]
    public class FeaturesDTOException : Exception
    {
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpcondesigningexceptions.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp

        protected FeaturesDTOException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Thrown when stored feature data fails validation. Tenancy errors arrive wrapped as the
        /// inner exception.
        /// </summary>
        public FeaturesDTOException()
        { }

        public FeaturesDTOException(string message)
            : base(message)
        { }

        /// <summary>
        /// Keep this overload, because validation wraps the original failure as the inner
        /// exception.
        /// </summary>
        public FeaturesDTOException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
