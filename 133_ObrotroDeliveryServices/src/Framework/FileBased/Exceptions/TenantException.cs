using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.FileBased.Exceptions
{
    /// <summary>
    /// Indicates that the DTO contains invalid Tenant data.
    /// </summary>
    [Serializable]
    public class TenantException : Exception
    {
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpcondesigningexceptions.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp

        protected TenantException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Raised for inconsistent tenancy data: bad tenant ids, tenants in the wrong mode, or
        /// instances without a valid tenant.
        /// </summary>
        public TenantException()
        { }

        public TenantException(string message)
            : base(message)
        { }

        /// <summary>
        /// Use this overload to keep the cause when rethrowing a lower-level failure.
        /// </summary>
        public TenantException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
