using System;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Logging.Interfaces
{
    /// <summary>
    /// A logger, that allows writing messages to a log.
    /// </summary>
    /// <seealso cref="Obrotro.DeliveryServices.Logging.Common.DefaultEventLogger"/>
    public interface ILogger
    {
        /// <summary>
        /// Event and category ids are ushort here, so implementations never receive negative ids.
        /// </summary>
        void LogMessage(ushort eventId, ushort categoryId, MessageType severity, Exception ex, string localisedMessage);
    }
}
