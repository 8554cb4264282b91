/*
 * Exception for a service that did not stop, holding the service name in Data under ServiceName so
 * it is kept with the exception's other data.
 */
using System;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    [Serializable]
    public class ServiceNotStoppedException : Exception
    {
        private const string ServiceNameKey = "ServiceName";
        public string ServiceName
        {
            // Returns null until a name is set, or when the stored value is not a string.
            get { return Data[ServiceNameKey] as string; }
            set { Data[ServiceNameKey] = value; }
        }

        #region constructors
        public ServiceNotStoppedException() { }
        public ServiceNotStoppedException(string message) : base(message) { }
        public ServiceNotStoppedException(string message, Exception innerException) : base(message, innerException) { }

        protected ServiceNotStoppedException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        #endregion constructors
    }
}
