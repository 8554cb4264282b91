/*
 * Describes what a client proxy needs to reach a server: the target address, a WS-Security flag,
 * an authentication mode with client certificate, open, close and send timeouts, and a binding
 * returned by GetBinding.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.PeerResolvers;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    /// <summary>
    /// Client (proxy) endpoint.
    /// </summary>
    /// <remarks>
    /// Used by client to connect to server.
    /// </remarks>
    public interface IClientEndpoint
	{
		Uri Uri { get; }

		bool WsSecurityEnabled { get; }

        AuthenticationMode AuthenticationMode { get; }

        X509Certificate2 ClientCertificate { get; }
        
        TimeSpan OpenTimeout { get; }

		TimeSpan CloseTimeout { get; }

		TimeSpan SendTimeout { get; }

		Binding GetBinding();

        /// <summary>
        /// TransferMode and PortSharingEnabled are nullable, so an endpoint can leave them unset
        /// instead of giving a value.
        /// </summary>
        TransferMode? TransferMode { get; }
        
        bool? PortSharingEnabled { get; }
    }
}
