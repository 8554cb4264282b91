using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Utility class for creating WCF bindings statically.
    /// </summary>
    public static class BindingUtil
    {
        /// <summary>
        /// Gets a WCF binding based on passed in arguments.
        /// </summary>
        /// <param name="endpointUri">The endpoint URI.</param>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="wsSecurityEnabled">if set to <c>true</c> WS security is enabled.</param>
        /// <param name="transferMode">The transfer mode; if <c>null</c> then the default <see cref="TransferMode"/> is used.</param>
        /// <param name="portSharingEnabled">true to indicate port sharing should be enabled; otherwise false.</param>
        /// <returns>The binding; <c>null</c> if the <paramref name="endpointUri"/> scheme is unsupported.</returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="wsSecurityEnabled"/> is true and <paramref name="endpointUri"/> scheme is neither <see cref="Uri.UriSchemeHttp"/>
        /// nor <see cref="Uri.UriSchemeHttps"/>.<br />
        /// -Or_<br />
        /// <paramref name="transferMode"/> is not null and <paramref name="endpointUri"/> scheme is net.p2p.<br />
        /// </exception>
        /// <exception cref="ConfigurationErrorsException">
        /// <paramref name="mode"/> is <see cref="AuthenticationMode.certificate"/> and <paramref name="endpointUri"/> scheme is <see cref="Uri.UriSchemeNetPipe"/>
        /// or <see cref="Uri.UriSchemeHttp"/> without WS security.<br />
        /// -Or-<br />
        /// <paramref name="mode"/> is <see cref="AuthenticationMode.windows"/> and <paramref name="endpointUri"/> scheme is net.p2p.<br />
        /// </exception>
        public static Binding GetBinding(Uri endpointUri, AuthenticationMode mode, bool wsSecurityEnabled, TransferMode? transferMode, bool? portSharingEnabled)
        {
            // WS security is only supported over http and https; the scheme name is passed as the
            // exception message.
            if (wsSecurityEnabled)
            {
                if (endpointUri.Scheme != Uri.UriSchemeHttp && endpointUri.Scheme != Uri.UriSchemeHttps)
                {
                    throw new ArgumentException(endpointUri.Scheme);
                }
            }

            // Scheme checks run in a fixed order and return on the first match; a scheme matching
            // none returns null.
            if (endpointUri.Scheme == Uri.UriSchemeNetPipe)
            {
                return GetNamedPipeBinding(mode, transferMode);
            }
            if (endpointUri.Scheme == Uri.UriSchemeHttps)
            {
                if (!wsSecurityEnabled)
                {
                    return GetHttpsBinding(mode, transferMode);
                }
                // The WS binding over https ignores transferMode; it is never applied to
                // WSHttpBinding.
                return GetWsHttpBinding(mode, true);
            }
            if (endpointUri.Scheme == Uri.UriSchemeNetTcp)
            {
                // Port sharing defaults to enabled when unset; only an explicit false turns it
                // off.
                return GetNetTcpBinding(mode, transferMode, !portSharingEnabled.HasValue || portSharingEnabled.Value);
            }
            if (endpointUri.Scheme == Uri.UriSchemeHttp)
            {
                if (!wsSecurityEnabled)
                {
                    return GetHttpBinding(mode, transferMode);
                }
                return GetWsHttpBinding(mode, false);
            }
            // The net.p2p scheme has no Uri constant, so the literal string is compared.
            if (endpointUri.Scheme == "net.p2p")
            {
                // Peer bindings cannot take a transfer mode, so supplying one is rejected rather
                // than silently ignored.
                if (transferMode.HasValue)
                {
                    throw new ArgumentException("transferMode not supported for binding net.p2p");
                }
                return GetP2PBinding(mode);
            }

            return null;
        }

        /// <summary>
        /// Gets a WCF binding based on passed in arguments.
        /// </summary>
        /// <param name="endpointUri">The endpoint URI.</param>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="transferMode">The transfer mode; if <c>null</c> then the default <see cref="TransferMode"/> is used.</param>
        /// <param name="portSharingEnabled">true to indicate port sharing should be enabled; otherwise false.</param>
        /// <returns>The binding; <c>null</c> if the <paramref name="endpointUri"/> scheme is unsupported.</returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="transferMode"/> is not null and <paramref name="endpointUri"/> scheme is net.p2p.<br />
        /// </exception>
        /// <exception cref="ConfigurationErrorsException">
        /// <paramref name="mode"/> is <see cref="AuthenticationMode.certificate"/> and <paramref name="endpointUri"/> scheme is <see cref="Uri.UriSchemeNetPipe"/>
        /// or <see cref="Uri.UriSchemeHttp"/>.<br />
        /// -Or-<br />
        /// <paramref name="mode"/> is <see cref="AuthenticationMode.windows"/> and <paramref name="endpointUri"/> scheme is net.p2p.<br />
        /// </exception>
        public static Binding GetBinding(
            Uri endpointUri,
            AuthenticationMode mode,
            TransferMode? transferMode,
            bool? portSharingEnabled)
        {
            // Convenience overload that always disables WS security.
            return GetBinding(endpointUri, mode, false, transferMode, portSharingEnabled);
        }

        #region Private Methods

        /// <summary>
        /// Retrieves the net named pipe binding.
        /// </summary>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="transferMode">The TransferMode; may be null.</param>
        /// <returns>The net named pipe binding.</returns>
        /// <exception cref="ConfigurationErrorsException">
        /// <see cref="AuthenticationMode.certificate"/> is not valid for the named pipes binding.
        /// </exception> 
        private static Binding GetNamedPipeBinding(AuthenticationMode mode, TransferMode? transferMode)
        {
            // Certificate credentials are rejected for named pipes; only windows (transport) and
            // none are produced.
            if (mode == AuthenticationMode.certificate)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "[GetNamedPipeBinding] Authentication mode: certificate is not allowed for named pipes");
                throw new ConfigurationErrorsException(Resources.CertificateNotValidForNamedPipes);
            }

            WcfConfigurationTracer.Tracer.WriteVerbose(
                "[GetNamedPipeBinding] Creating named pipe binding with authentication mode: {0}", mode);
            var securityMode = mode == AuthenticationMode.windows
                                     ? NetNamedPipeSecurityMode.Transport
                                     : NetNamedPipeSecurityMode.None;
            var binding = new NetNamedPipeBinding(securityMode);
            if (transferMode.HasValue)
            {
                binding.TransferMode = transferMode.Value;
            }
            return binding;
        }

        /// <summary>
        /// Retrieves the WCF Https binding.
        /// </summary>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="transferMode">The TransferMode; may be null.</param>
        /// <returns>The Https binding.</returns>
        private static Binding GetHttpsBinding(AuthenticationMode mode, TransferMode? transferMode)
        {
            WcfConfigurationTracer.Tracer.WriteVerbose("[GetHttpsBinding] Creating https binding with authentication mode: {0}", mode);
            
            // tech note: BasicHttpBinding is preferred over WSHttpBinding
            // Certain clients (for example, .NET iPhone client) are unable to command
            // an Https endpoint that is protected using WSHttpBinding.
            // As this security mode does not support WS anyway, that absence is okay.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);

            if (transferMode.HasValue)
            {
                binding.TransferMode = transferMode.Value;
            }

            if (mode == AuthenticationMode.none)
            {
                return binding;
            }

            // Any non-windows mode reaching here is treated as certificate.
            binding.Security.Transport.ClientCredentialType = mode == AuthenticationMode.windows
                                                                  ? HttpClientCredentialType.Windows
                                                                  : HttpClientCredentialType.Certificate;
            return binding;
        }

        /// <summary>
        /// Retrieves the WCF http binding.
        /// </summary>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="transferMode">The TransferMode; may be null.</param>
        /// <returns>The http binding.</returns>
        /// <exception cref="ConfigurationErrorsException">
        /// <see cref="AuthenticationMode.certificate"/> is not valid for http.
        /// </exception> 
        private static Binding GetHttpBinding(AuthenticationMode mode, TransferMode? transferMode)
        {
            if (mode == AuthenticationMode.certificate)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "[GetHttpBinding] Authentication mode: certificate is not allowed for http");
                throw new ConfigurationErrorsException(Resources.CertificateNotValidForHttp);
            }
          
            WcfConfigurationTracer.Tracer.WriteVerbose(
                "[GetHttpBinding] Creating http binding with authentication mode: {0}", mode);

            // The unauthenticated http binding applies transferMode when one is supplied.
            if (mode == AuthenticationMode.none)
            {
                var noneBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                if (transferMode.HasValue)
                {
                    noneBinding.TransferMode = transferMode.Value;
                }
                return noneBinding;
            }

            // TransportCredentialOnly sends credentials over plain http without encrypting the
            // message.
            BasicHttpBinding binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly);
            if (transferMode.HasValue)
            {
                binding.TransferMode = transferMode.Value;
            }

            if (mode == AuthenticationMode.windows)
            {
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            }

            return binding;
        }

        /// <summary>
        /// Retrieves the WCF wsHttp binding.
        /// </summary>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="transportSecurity">Where the <see cref="SecurityMode"/> is <see cref="SecurityMode.Transport"/>; otherwise <see cref="SecurityMode.Message"/>.</param>
        /// <returns>The wsHttp binding.</returns>
        private static Binding GetWsHttpBinding(AuthenticationMode mode, bool transportSecurity)
        {
            WcfConfigurationTracer.Tracer.WriteVerbose(
                "[GetWsHttpBinding] Creating net wshttp binding with authentication mode: {0}", mode);
    
            if (mode == AuthenticationMode.none)
            {
                return new WSHttpBinding(SecurityMode.None);
            }

            // Transport security is used for https, message security for plain http, so windows
            // and certificate credentials travel in the message for http.
            WSHttpBinding binding = transportSecurity
                                        ? new WSHttpBinding(SecurityMode.Transport)
                                        : new WSHttpBinding(SecurityMode.Message);

            if (mode == AuthenticationMode.windows)
            {
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            }

            if (mode == AuthenticationMode.certificate)
            {
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                // Disabling negotiation and security contexts means the service certificate must
                // be known to the client ahead of time and each message is secured on its own.
                binding.Security.Message.NegotiateServiceCredential = false;
                binding.Security.Message.EstablishSecurityContext = false;
            }

            return binding;
        }

        /// <summary>
        /// Retrieves the WCF net tcp binding.
        /// </summary>
        /// <param name="mode">The authentication mode.</param>
        /// <param name="transferMode">The TransferMode; may be null.</param>
        /// <param name="portSharingEnabled">true to indicate port sharing should be enabled; otherwise false.</param>
        /// <returns>The net tcp binding.</returns>
        private static Binding GetNetTcpBinding(AuthenticationMode mode, TransferMode? transferMode, bool portSharingEnabled)
        {
            WcfConfigurationTracer.Tracer.WriteVerbose(
                "[GetNetTcpBinding] Creating net tcp binding with authentication mode: {0}", mode);
            // With mode none, transferMode is applied when one is supplied.
            if (mode == AuthenticationMode.none)
            {
                var noneBinding = new NetTcpBinding(SecurityMode.None) { PortSharingEnabled = portSharingEnabled};
                if (transferMode.HasValue)
                {
                    noneBinding.TransferMode = transferMode.Value;
                }
                return noneBinding;
            }

            var binding = new NetTcpBinding(SecurityMode.Transport) { PortSharingEnabled = portSharingEnabled };
            if (transferMode.HasValue)
            {
                binding.TransferMode = transferMode.Value;
            }
          
            if (mode == AuthenticationMode.windows)
            {
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            }
            else
            {
                binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                // Certificate mode authenticates at the transport layer; the message credential
                // type is set but unused under SecurityMode.Transport.
                binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            }

            return binding;
        }

        /// <summary>
        /// Retrieves the WCF net.p2p binding.
        /// </summary>
        /// <param name="mode">The authentication mode.</param>
        /// <returns>The net.p2p binding.</returns>
        /// <exception cref="ConfigurationErrorsException">
        /// <see cref="AuthenticationMode.windows"/> is not valid for the net.p2p binding.
        /// </exception> 
        private static Binding GetP2PBinding(AuthenticationMode mode)
        {
            // Windows credentials are rejected for peer bindings; only certificate and none are
            // built.
            if (mode == AuthenticationMode.windows)
            {
                WcfConfigurationTracer.Tracer.WriteError(
                    "[GetP2PBinding] Authentication mode: windows is not allowed for net.p2p");
                throw new ConfigurationErrorsException(Resources.WindowsNotValidForP2P);
            }

            WcfConfigurationTracer.Tracer.WriteVerbose(
                "[GetP2PBinding] Creating net peer binding with authentication mode: {0}", mode);

            var binding = new NetPeerTcpBinding();
            if (mode == AuthenticationMode.certificate)
            {
                // Certificate mode uses transport security with message credentials; every other
                // allowed mode gets no security.
                binding.Security.Mode = SecurityMode.TransportWithMessageCredential;
                binding.Security.Transport.CredentialType = System.ServiceModel.PeerTransportCredentialType.Certificate;
            }
            else
            {
                binding.Security.Mode = SecurityMode.None;
            }

            return binding;
        }
        
        #endregion
    }
}
