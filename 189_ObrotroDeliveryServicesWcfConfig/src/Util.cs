using System.ServiceModel;
using System.ServiceModel.Security;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Applies an endpoint's certificate settings to a service host or to a peer channel factory.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Gives the host the endpoint's server certificate, and with certificate authentication
        /// accepts clients whose certificate is trusted; which clients may call is decided by the
        /// endpoint's roles (Authorizer).
        /// </summary>
        public static void ConfigureServiceHost(ServiceHostBase host, IEndpoint endpoint)
        {
            var authentication = endpoint.AuthenticationSettings;
            if (authentication == null)
            {
                return;
            }

            if (authentication.ServerCertificate != null)
            {
                WcfConfigurationTracer.Tracer.WriteVerbose("[ConfigureServiceHost] Server certificate {0} for {1}", authentication.ServerCertificate.Thumbprint, endpoint.Uri);
                host.Credentials.ServiceCertificate.Certificate = authentication.ServerCertificate;
            }

            if (authentication.Mode == AuthenticationMode.certificate)
            {
                host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
            }
        }

        /// <summary>
        /// Gives a peer channel factory the endpoint's certificate, used to secure the mesh and,
        /// with message security, to sign the messages.
        /// </summary>
        public static void ConfigurePeerFactory(this ChannelFactory factory, IEndpoint endpoint, bool messageSecurity)
        {
            var certificate = endpoint.AuthenticationSettings == null ? null : endpoint.AuthenticationSettings.ServerCertificate;
            if (certificate == null)
            {
                return;
            }

            factory.Credentials.Peer.Certificate = certificate;
            factory.Credentials.Peer.PeerAuthentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
            if (messageSecurity)
            {
                factory.Credentials.Peer.MessageSenderAuthentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
            }
        }
    }
}
