/*
 * Exception thrown by the certificate ownership cmdlets when a thumbprint lookup finds nothing. It
 * defines only the standard constructors, including the protected one that [Serializable]
 * deserialization calls.
 */
using System;
using System.Runtime.Serialization;


namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions
{
    [Serializable]
    public class CertificateNotFoundException : Exception
    {
        protected CertificateNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public CertificateNotFoundException() { }

        public CertificateNotFoundException(string message)
            : base(message) { }

        public CertificateNotFoundException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
