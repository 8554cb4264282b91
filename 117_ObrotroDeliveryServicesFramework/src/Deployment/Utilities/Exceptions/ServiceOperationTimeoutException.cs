/*
 * Defines an exception for a Windows service operation that did not reach its expected state in
 * time. It stores the service name, the expected state and the timeout in the inherited
 * Exception.Data dictionary under fixed keys rather than in fields.
 */
namespace Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions
{
    using System;
    using System.Runtime.Serialization;
    using System.ServiceProcess;

    [Serializable]
    public class ServiceOperationTimeOutException : Exception
    {
        private const string SERVICE_NAME_KEY = "ServiceName";
        private const string SERVICE_STATE_KEY = "ServiceState";
        private const string TIMEOUT_KEY = "Timeout";

        protected ServiceOperationTimeOutException(SerializationInfo info, StreamingContext context) : base(info, context){}

        public ServiceOperationTimeOutException(){}

        public ServiceOperationTimeOutException(string message): base(message){}

        public ServiceOperationTimeOutException(string message, Exception innerException): base(message, innerException){}

        public string ServiceName
        {
            // Returns null when the entry was never set or holds something other than a string.
            get { return Data[SERVICE_NAME_KEY] as string; }
            set { Data[SERVICE_NAME_KEY] = value; }
        }

        public ServiceControllerStatus ExpectedState
        {
            // There is no default here, so set this before reading it: a missing entry is null,
            // and unboxing null throws.
            get { return (ServiceControllerStatus)Data[SERVICE_STATE_KEY]; }
            set { Data[SERVICE_STATE_KEY] = value; }
        }

        public TimeSpan Timeout
        {
            // An unset timeout reads as TimeSpan.Zero instead of throwing.
            get { return Data.Contains(TIMEOUT_KEY) ? (TimeSpan)Data[TIMEOUT_KEY] : TimeSpan.Zero; }
            set { Data[TIMEOUT_KEY] = value; }
        }
    }
}
