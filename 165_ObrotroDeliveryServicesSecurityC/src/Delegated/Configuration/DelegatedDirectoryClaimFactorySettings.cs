using System.Collections.Generic;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    /// <summary>
    /// Client settings object required by DelegatedDirectoryClaimFactory client
    /// </summary>
    public class DelegatedDirectoryClaimFactorySettings
    {
        /// <summary>
        /// Gets or sets the endpoint to connect to
        /// </summary>
        public Wcf.Configuration.Interfaces.IClientEndpoint Endpoint { get; set; }

        /// <summary>
        /// Gets or sets list of directory properties to retreive for this client.
        /// </summary>
        public IEnumerable<string> RequiredProperties { get; set; }
    }
}
