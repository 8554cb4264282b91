using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Client
{
    /// <summary>
    /// Client proxy for contacting the Delegated DirectoryClaimFactory service
    /// </summary>
    public class DelegatedDirectoryClaimClientProxy : ClientBase<IDelegatedDirectoryClaimFactory>, IDelegatedDirectoryClaimFactory
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="DelegatedDirectoryClaimClientProxy"/> class
        /// from the client endpoint in the application configuration.
        /// </summary>
        public DelegatedDirectoryClaimClientProxy()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DelegatedDirectoryClaimClientProxy"/> class
        /// </summary>
        /// <param name="binding"> The binding to use for the client.</param>
        /// <param name="endpoint"> The endpoint of the client. </param>
        public DelegatedDirectoryClaimClientProxy(Binding binding, EndpointAddress endpoint) : base(binding, endpoint)
        {
        }

        /// <summary>
        /// Create a suitable DirectoryClaim object using the current set of query attributes
        /// </summary>
        /// <param name="username"></param>
        /// <param name="issuer"> The current issuer for the claim</param>
        /// <param name="original"> The original issuer for the claim</param>
        /// <param name="requiredProperties"></param>
        /// <returns>A suitable (populated with directory properties) claim object</returns>
        public Xml.Claim CreateDirectoryClaim(string username, string issuer, string original, System.Collections.Generic.IEnumerable<string> requiredProperties)
        {
            // Faults raised by the service surface from this call as FaultException, which the
            // factory client catches.
            return Channel.CreateDirectoryClaim(username, issuer, original, requiredProperties);
        }
    }
}
