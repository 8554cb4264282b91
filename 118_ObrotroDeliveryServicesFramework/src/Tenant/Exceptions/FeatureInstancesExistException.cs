/*
 * Exception thrown by Set-DSMultipleTenancyMode when feature instances already exist. It carries
 * only a message and an optional inner exception, plus a protected constructor for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions
{
    [Serializable]
    public class FeatureInstancesExistException  : Exception
    {
        protected FeatureInstancesExistException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public FeatureInstancesExistException() { }

        public FeatureInstancesExistException(string message)
            : base(message) { }

        public FeatureInstancesExistException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
