using System;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy
{
    /// <summary>
    /// Standard delegate for event callbacks for notifications from the client proxy.
    /// </summary>
    /// <param name="sender">The client proxy</param>
    /// <param name="args">The event arguments</param>
    public delegate void ExecuteConfigurationUpdateEventHandler(object sender, UpdateEventArgs args);

    /// <summary>
    /// Standardised event args for notification from the client proxy.
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Result status for a call which may affect the update status of a remote client.
        /// </summary>
        public UpdateStatus ResultStatus { get; private set; }

        /// <summary>
        /// Identifies the target server.
        /// </summary>
        public string ServerEndPoint { get; private set; }

        /// <summary>
        /// Used if a call results in an error message.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public UpdateEventArgs(string serverEndPoint, UpdateStatus resultStatus)
        {
            // ServerEndPoint and ResultStatus can be set only here. ErrorMessage stays settable so
            // it can be attached after construction.
            ServerEndPoint = serverEndPoint;
            ResultStatus = resultStatus;
        }
    }
}
