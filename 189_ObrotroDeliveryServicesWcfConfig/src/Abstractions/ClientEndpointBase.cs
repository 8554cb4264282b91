using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    /// <summary>
    /// Base implementation of a client endpoint interface.
    /// </summary>
    public class ClientEndpointBase : IClientEndpoint
    {
        #region IClientEndpoint Implementation

        /// <summary>
        /// Gets or sets the URI of the client endpoint.
        /// </summary>
        /// <value>The URI.</value>
        public Uri Uri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WS security is enabled for this end point.
        /// </summary>
        /// <value>
        /// <c>true</c> if WS security is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool WsSecurityEnabled { get; set; }

        /// <summary>
        /// Gets or sets the authentication mode.
        /// </summary>
        /// <value>The authentication mode.</value>
        public AuthenticationMode AuthenticationMode { get; set; }

        /// <summary>
        /// Gets or sets the client certificate.
        /// </summary>
        /// <value>The client certificate.</value>
        /// <remarks>This is invalid if the Mode is not certificate.</remarks>
        public X509Certificate2 ClientCertificate { get; set; }

        /// <summary>
        /// Gets or sets the open timeout.
        /// </summary>
        /// <value>The open timeout.</value>
        public TimeSpan OpenTimeout { get; set; }

        /// <summary>
        /// Gets or sets the close timeout.
        /// </summary>
        /// <value>The close timeout.</value>
        public TimeSpan CloseTimeout { get; set; }
        
        /// <summary>
        /// Gets or sets the end point send timeout.
        /// </summary>
        /// <value>The send timeout.</value>
        public TimeSpan SendTimeout { get; set; }

        /// <summary>
        /// Gets or sets the TransferMode of the binding.
        /// </summary>
        /// <remarks>
        /// If the value of this property is not initialized, the default value of the <see cref="TransferMode"/> 
        /// enumeration is used.
        /// </remarks>
        /// <value>The transfer mode.</value>
        public TransferMode? TransferMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether port sharing is enabled for this end point.
        /// </summary>
        /// <value>
        /// <c>true</c> if port sharing is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool? PortSharingEnabled { get; set; }

        /// <summary>
        /// Gets the binding based on current settings.
        /// </summary>
        /// <returns>The WCF binding.</returns>
        public Binding GetBinding()
        {
            // BindingUtil returns null for an unsupported scheme, so the timeout assignments below
            // throw NullReferenceException rather than returning null; callers get an exception,
            // not a null binding, for an unknown scheme.
            var binding = BindingUtil.GetBinding(Uri, AuthenticationMode, WsSecurityEnabled, TransferMode, PortSharingEnabled);
            // Timeouts are applied after construction because BindingUtil never sets them; without
            // these lines the binding keeps the WCF defaults regardless of configuration.
            binding.CloseTimeout = CloseTimeout;
            binding.OpenTimeout = OpenTimeout;
            binding.SendTimeout = SendTimeout;
            return binding;
        }

        #endregion
    }
}
