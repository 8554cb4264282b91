namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Client
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.Security.Claims.Xml;
    using Obrotro.DeliveryServices.Security.Configuration;

    /// <summary>
    /// A WCF client proxy to create an Directory Claims.
    /// </summary>
    public class DelegatedDirectoryClaimClientProxy 
        : ClientBase<IDelegatedDirectoryClaimFactory>,
            IDelegatedDirectoryClaimFactory
    {
        /// <summary>
        /// Initializes a new instance of the DelegatedDirectoryClaimClientProxy
        ///     class.
        /// </summary>
        public DelegatedDirectoryClaimClientProxy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DelegatedDirectoryClaimClientProxy
        ///     class.
        /// </summary>
        /// <param name="binding">
        /// An endpoint binding.
        /// </param>
        /// <param name="endpointAddress">
        /// The endpoint address.
        /// </param>
        public DelegatedDirectoryClaimClientProxy(
            Binding binding,
            EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        /// <summary>
        /// Create a Directory claim.
        /// </summary>
        /// <param name="username">
        /// The username of the resource owner.
        /// </param>
        /// <param name="issuer">
        /// The issuer to use in the claims that are created.
        /// </param>
        /// <param name="original">
        /// The original issuer to use in the claims that are created.
        /// </param>
        /// <param name="requiredProperties">
        /// Specifies what properties are required.
        /// </param>
        /// <returns>
        /// A Directory claim.
        /// </returns>
        public Claim CreateDirectoryClaim(
            string username,
            string issuer,
            string original,
            IEnumerable<string> requiredProperties)
        {
            // The call is forwarded unchanged to the remote service through the WCF channel, which
            // is created on first use and opened automatically. The arguments, including the
            // lazily evaluated requiredProperties sequence, are serialized before sending. A
            // service fault or transport failure surfaces here as a WCF communication or timeout
            // exception. After such a failure the channel can be left faulted, so this proxy
            // instance should be aborted rather than reused.
            return this.Channel.CreateDirectoryClaim(
                username,
                issuer,
                original,
                requiredProperties);
        }
    }
}
