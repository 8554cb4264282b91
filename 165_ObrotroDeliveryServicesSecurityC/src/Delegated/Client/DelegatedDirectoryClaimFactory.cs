using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Client
{
    /// <summary>
    /// Delegated directory claim factory client class. This class allows calls to be made to the DelegatedDirectoryClaimFactory
    /// service without needing to write the proxy code etc
    /// </summary>
    public class DelegatedDirectoryClaimFactory : ClientProxyBase<DelegatedDirectoryClaimFactorySettings, IDelegatedDirectoryClaimFactory>, IDirectoryClaimFactory
    {
        /// <summary>
        /// Initialise a new instance of the <see cref="DelegatedDirectoryClaimFactory"/> class
        /// using the client settings retrieved from configuration
        /// </summary>
        /// <param name="clientSettings">Client settings for this client</param>
        public DelegatedDirectoryClaimFactory(DelegatedDirectoryClaimFactorySettings clientSettings) : base(clientSettings)
        {
            // The base constructor runs before this check, so a null argument has already been
            // handed to the base class by the time it is rejected here.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }

        /// <summary>
        /// Create a client instance
        /// </summary>
        /// <param name="endpoint"> Endpoint to create the client for </param>
        /// <returns> an instance of a client for this endpoint </returns>
        protected override ClientBase<IDelegatedDirectoryClaimFactory> CreateClient(Wcf.Configuration.Interfaces.IClientEndpoint endpoint)
        {
            return new DelegatedDirectoryClaimClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        /// <summary>
        /// Create a suitable DirectoryClaim object using the current set of query attributes
        /// </summary>
        /// <param name="username"></param>
        /// <param name="issuer"> The current issuer for the claim</param>
        /// <param name="original"> The original issuer for the claim</param>
        /// <returns>A suitable (populated with directory properties) claim object</returns>
        public Claim CreateDirectoryClaim(string username, string issuer, string original)
        {
            // Only the user name is checked; issuer and original are passed to the service as they
            // are, null included.
            if (username == null)
            {
                throw new ArgumentNullException("username");
            }
            DelegatedDirectoryClaimClientProxy client = null;
            try
            {
                // The proxy returned for the endpoint is cast to the concrete proxy type, so
                // CreateClient must keep returning a DelegatedDirectoryClaimClientProxy or this
                // cast throws.
                client = (DelegatedDirectoryClaimClientProxy)GetClientProxy(ClientSettings.Endpoint);
                Xml.Claim xmlClaim = client.CreateDirectoryClaim(username, issuer, original, ClientSettings.RequiredProperties);
                // The channel is closed before the result is wrapped, so the finally block sees it
                // as closed and skips the abort.
                client.Close();
                return new Claim(xmlClaim);
            }
            catch (FaultException fe)
            {
                DirectoryClaimTracer.Tracer.WriteError("Delegated Directory Claim Factory Client: The following WCF fault occured during CreateDirectoryClaim: {0}", fe);
                return null;
            }
            finally
            {
                // Any path that leaves the channel open or faulted, including an exception thrown
                // before Close, ends with Abort so the channel is torn down without waiting on a
                // faulted close.
                if (client != null && client.State != CommunicationState.Closed)
                {
                    client.Abort();
                }
            }
        }
    }
}
