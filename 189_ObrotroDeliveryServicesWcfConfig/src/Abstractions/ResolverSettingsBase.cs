using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    /// <summary>
    /// Base implementation of a peer resolver settings interface.
    /// </summary>
    public class ResolverSettingsBase : IResolverSettings
    {
        #region Implementation of IResolverSettings

        /// <summary>
        /// Gets or sets the mode in which to use the resolver.
        /// </summary>
        /// <value>The resolver mode.</value>
        public PeerResolverMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the contract end point for the custom peer resolver service.
        /// </summary>
        /// <remarks>
        /// This is required and only applicable if <see cref="Mode"/> is <see cref="PeerResolverMode.Custom"/>.
        /// </remarks>
        /// <value>The contract endpoint.</value>
        public IClientEndpoint ClientEndpoint { get; set; }

        #endregion

        #region Binding Utilities

        /// <summary>
        /// Applies <see cref="ResolverSettingsBase"/> to a <see cref="NetPeerTcpBinding"/>.
        /// </summary>
        /// <param name="binding">The binding on which to apply the settings.</param>
        /// <param name="resolverSettings">The resolver settings.</param>
        /// <exception cref="ArgumentNullException"><paramref name="binding"/> or <paramref name="resolverSettings"/> is null.</exception>
        public static void ApplyResolverSettings(NetPeerTcpBinding binding, IResolverSettings resolverSettings)
        {
            if (binding == null)
            {
                throw new ArgumentNullException("binding");
            }

            if (resolverSettings == null)
            {
                throw new ArgumentNullException("resolverSettings");
            }

            // Any mode other than the three handled leaves the binding's resolver untouched.
            switch (resolverSettings.Mode)
            {
                case PeerResolverMode.Custom:
                    // Custom mode requires ClientEndpoint to be set; a null endpoint throws
                    // NullReferenceException here before anything is changed on the binding.
                    WcfConfigurationTracer.Tracer.WriteVerbose(
                        "[ApplyResolverSettings] Custom Peer Resolver end-point: {0}",
                        resolverSettings.ClientEndpoint.Uri);
                    binding.Resolver.Mode = PeerResolverMode.Custom;
                    // The identity uses the local machine's DNS host name, so the resolver service
                    // is expected to present an identity matching this host.
                    binding.Resolver.Custom.Address =
                        new EndpointAddress(resolverSettings.ClientEndpoint.Uri, EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                    binding.Resolver.Custom.Binding = resolverSettings.ClientEndpoint.GetBinding();
                    break;

                case PeerResolverMode.Pnrp:
                // Auto is mapped to Pnrp explicitly, so the binding never resolves in Auto mode.
                case PeerResolverMode.Auto:
                    WcfConfigurationTracer.Tracer.WriteVerbose("[ApplyResolverSettings] Using built-in Pnrp Resolver");
                    binding.Resolver.Mode = PeerResolverMode.Pnrp;
                    break;
            }
        }

        #endregion
    }
}
