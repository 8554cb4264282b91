using System;
using System.Configuration;
using System.ServiceModel;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Validators;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Represents a client endpoint element in a WCF configuration file.
    /// </summary>
    public class ClientEndpointElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the attribute representing <see cref="AuthenticationMode"/>
        /// </summary>
        public const string AuthenticationModePropertyName = "authenticationMode";

        /// <summary>
        /// Name of the attribute representing <see cref="CertificateElement"/>
        /// </summary>
        public const string ClientCertificatePropertyName = "clientCertificate";

        /// <summary>
        /// Name of the attribute representing the <see cref="Uri"/>.
        /// </summary>
        public const string UriPropertyName = "uri";

        /// <summary>
        /// Name of the attribute representing <see cref="WsSecurityEnabled"/>.
        /// </summary>
        public const string WsSecurityEnabledPropertyName = "wsSecurity";

        /// <summary>
        /// Name of the attribute representing <see cref="PortSharingEnabled"/>.
        /// </summary>
        public const string PortSharingEnabledPropertyName = "portSharingEnabled";

        /// <summary>
        /// Name of the attribute representing <see cref="TransferMode"/>.
        /// </summary>
        public const string TransferModePropertyName = "transferMode";

        /// <summary>
        /// Name of the attribute representing <see cref="CloseTimeout"/>.
        /// </summary>
        public const string CloseTimeoutPropertyName = "clientCloseTimeout";

        /// <summary>
        /// Name of the attribute representing <see cref="OpenTimeout"/>.
        /// </summary>
        public const string OpenTimeoutPropertyName = "clientOpenTimeout";

        /// <summary>
        /// Name of the attribute representing <see cref="SendTimeout"/>.
        /// </summary>
        public const string SendTimeoutPropertyName = "clientSendTimeout";

        /// <summary>
        /// Backing store for <see cref="ClientEndpoint"/>.
        /// </summary>
        private IClientEndpoint clientEndpoint;

        /// <summary>
        /// Gets or sets the endpoint Uri.
        /// </summary>
        [ConfigurationProperty(UriPropertyName, IsRequired = true, DefaultValue = "http://localhost/Obrotro/")]
        [ServiceUriValidator]
        public virtual Uri Uri
        {
            // The validator and IsRequired run when the configuration is loaded; the default only
            // takes effect where the attribute is absent and validation permits it.
            get { return (Uri)this[UriPropertyName]; }
            set { this[UriPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether WS security should be enabled.
        /// </summary>
        [ConfigurationProperty(WsSecurityEnabledPropertyName, IsRequired = false, DefaultValue = false)]
        public virtual bool WsSecurityEnabled
        {
            get { return (bool)this[WsSecurityEnabledPropertyName]; }
            set { this[WsSecurityEnabledPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the authentication mode.
        /// </summary>
        [ConfigurationProperty(ClientEndpointElement.AuthenticationModePropertyName, IsRequired = false, DefaultValue = AuthenticationMode.windows)]
        public virtual AuthenticationMode Mode
        {
            // When the attribute is absent the mode is windows, not none.
            get { return (AuthenticationMode)this[AuthenticationModePropertyName]; }
            set { this[AuthenticationModePropertyName] = value; }
        }


        /// <summary>
        /// Gets or sets the client certificate element.
        /// </summary>
        [ConfigurationProperty(ClientEndpointElement.ClientCertificatePropertyName, IsRequired = false)]
        public virtual ExtendedCertificateElement CertificateElement
        {
            get { return (ExtendedCertificateElement)this[ClientCertificatePropertyName]; }
            set { this[ClientCertificatePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the endpoint open timeout.
        /// </summary>
        [ConfigurationProperty(OpenTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:01:00")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan OpenTimeout
        {
            // Timeouts are in d.hh:mm:ss form: open and send default to one minute, close to ten
            // seconds, and must be positive.
            get { return (TimeSpan)this[OpenTimeoutPropertyName]; }
            set { this[OpenTimeoutPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the endpoint close timeout.
        /// </summary>
        [ConfigurationProperty(CloseTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:00:10")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan CloseTimeout
        {
            get { return (TimeSpan)this[CloseTimeoutPropertyName]; }
            set { this[CloseTimeoutPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the SendTimeout value.
        /// </summary>
        [ConfigurationProperty(SendTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:01:00")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan SendTimeout
        {
            get { return (TimeSpan)this[SendTimeoutPropertyName]; }
            set { this[SendTimeoutPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the TransferMode of the binding.
        /// </summary>
        [ConfigurationProperty(TransferModePropertyName, IsRequired = false, DefaultValue = null)]
        public virtual TransferMode? TransferMode
        {
            // A null default leaves the transfer mode unset, so each binding keeps its own default
            // unless the attribute is given.
            get { return (TransferMode?)this[TransferModePropertyName]; }
            set { this[TransferModePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether port sharing should be enabled.
        /// </summary>
        [ConfigurationProperty(PortSharingEnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public virtual bool PortSharingEnabled
        {
            // The configuration default is true, and a bool is always passed on, so the endpoint's
            // PortSharingEnabled is never null when built from this element.
            get { return (bool)this[PortSharingEnabledPropertyName]; }
            set { this[PortSharingEnabledPropertyName] = value; }
        }

        /// <summary>
        /// Gets the underlying client endpoint.
        /// </summary>
        /// <value>The client endpoint.</value>
        public IClientEndpoint ClientEndpoint
        {
            get
            {
                // The endpoint is built once and cached; later changes to this element's
                // properties are not reflected in the returned instance.
                if (this.clientEndpoint != null)
                {
                    return clientEndpoint;
                }

                // CertificateElement must be non-null here even for non-certificate modes; its
                // Certificate is read every time the endpoint is first built.
                this.clientEndpoint = new ClientEndpointBase
                {
                    Uri = Uri, 
                    AuthenticationMode = Mode,
                    ClientCertificate = CertificateElement.Certificate,
                    OpenTimeout = OpenTimeout,
                    CloseTimeout = CloseTimeout, 
                    SendTimeout = SendTimeout,
                    WsSecurityEnabled = WsSecurityEnabled,
                    TransferMode = TransferMode, 
                    PortSharingEnabled = PortSharingEnabled
                };
                return this.clientEndpoint;
            }
        }
    }
}
