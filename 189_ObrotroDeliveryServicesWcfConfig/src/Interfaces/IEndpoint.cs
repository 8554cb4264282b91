/*
 * Describes a service endpoint as a host exposes it: its address, authentication settings,
 * authorization manager, WS-Security flag, open and close timeouts, binding, optional transfer
 * mode and port sharing, and throttling settings.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    /// <summary>
    /// Server endpoint.
    /// </summary>
    /// <remarks>
    /// Used by host to expose service.
    /// </remarks>
    public interface IEndpoint
    {
        Uri Uri { get; }

        IAuthenticationSettings AuthenticationSettings { get; }

        IAuthorizationManager AuthorizationManager { get; }

        bool WsSecurityEnabled { get; }

        /// <summary>
        /// Unlike IClientEndpoint, this server endpoint has no SendTimeout.
        /// </summary>
        TimeSpan OpenTimeout { get; }

        TimeSpan CloseTimeout { get; }

        Binding GetBinding();

        TransferMode? TransferMode { get; }
        
        bool? PortSharingEnabled { get; }

        ThrottlingSettings ThrottlingSettings { get; }
    }
}
