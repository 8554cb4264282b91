/*
 * A serializable base exception for the admin utilities, with the standard four constructors
 * forwarding to Exception. IoC throws it when the container is missing, and the snap-in and
 * assembly-load exceptions derive from it.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Exceptions
{
    [Serializable]
    public class DeliveryServicesAdminException : Exception
    {
        public DeliveryServicesAdminException()
        {
        }

        public DeliveryServicesAdminException(string message)
            : base(message)
        {
        }

        public DeliveryServicesAdminException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public DeliveryServicesAdminException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
