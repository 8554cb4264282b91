using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    /// <summary>
    /// Base implementation of an endpoint interface.
    /// </summary>
    public class EndpointBase : IEndpoint
    {
        #region IEndpoint Implementation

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
        /// Gets or sets the authentication settings.
        /// </summary>
        /// <value>The authentication settings.</value>
        public IAuthenticationSettings AuthenticationSettings { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="IAuthorizationManager"/> that manages authorization for the end point.
        /// </summary>
        /// <value>The authorization manager.</value>
        public IAuthorizationManager AuthorizationManager { get; set; }

        /// <summary>
        /// Gets or sets the open timeout.
        /// </summary>
        /// <value>The open timeout.</value>
        public TimeSpan OpenTimeout { get; set; }

        /// <summary>
        /// Gets or sets a close timeout.
        /// </summary>
        /// <value>The close timeout.</value>
        public TimeSpan CloseTimeout { get; set; }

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

       
        #endregion

        #region public System.ServiceModel.Channels.Binding Binding

        /// <summary>
        /// Gets the binding as defined by the settings
        /// </summary>
        /// <value>The binding.</value>
        public virtual Binding GetBinding()
        {
            // Without authentication settings the mode is unknown, so no binding is built and
            // callers must handle null.
            if (AuthenticationSettings == null)
            {
                return null;
            }
            // Unlike the client endpoint, no timeouts are applied here; OpenTimeout and
            // CloseTimeout stay unused by this method.
            return BindingUtil.GetBinding(
                Uri, AuthenticationSettings.Mode, WsSecurityEnabled, TransferMode, PortSharingEnabled);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ThrottlingSettings value.
        /// </summary>
        public ThrottlingSettings ThrottlingSettings { get; set; }

        #endregion
    }
}
