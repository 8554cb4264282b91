using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces
{
    /// <summary>
    /// Contract for the authentication node's extensions to add their own status messages to the
    /// authentication service's summary.
    /// </summary>
    public interface IAuthenticationExtension
    {
        /// <summary>
        /// Returns the messages that this extension's state gives, e.g. a warning that a gateway
        /// is still to be added.
        /// </summary>
        IList<StatusMessage> GetStatusMessages();
    }
}
