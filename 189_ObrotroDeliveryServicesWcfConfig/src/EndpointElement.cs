/*
 * Binds an endpoint element to typed, virtual properties and turns them into an IEndpoint. The
 * uri, authentication mode, WS-security and port-sharing flags, transfer mode and open and close
 * timeouts are attributes. The server certificate, the authorization roles and the throttling
 * settings are nested elements. Endpoint assembles an EndpointBase from all of these. It derives
 * the list of certificate thumbprints and the authorization manager from the roles.
 */
using System;
using System.Configuration;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Validators;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// A service endpoint: &lt;endpoint uri="…" authenticationMode="windows|certificate|none"
    /// openTimeout= closeTimeout=&gt; with an optional &lt;serverCertificate/&gt;, the roles that
    /// may call it (&lt;authorization&gt;&lt;add name= windowsGroupSid= thumbprints=/&gt;&lt;/authorization&gt;)
    /// and &lt;throttling/&gt;.
    /// </summary>
    public class EndpointElement : ConfigurationElement
    {
        /// <summary>
        /// Each public name constant is used both in a ConfigurationProperty attribute and in the
        /// matching indexer call, so the two must stay in step when one is renamed.
        /// </summary>
        public const string AuthenticationModePropertyName = "authenticationMode";

        public const string ServerCertificatePropertyName = "serverCertificate";

        public const string UriPropertyName = "uri";

        public const string WsSecurityEnabledPropertyName = "wsSecurity";

        public const string PortSharingEnabledPropertyName = "portSharingEnabled";

        public const string TransferModePropertyName = "transferMode";

        public const string OpenTimeoutPropertyName = "openTimeout";

        public const string CloseTimeoutPropertyName = "closeTimeout";

        public const string AuthorizationPropertyName = "authorization";

        public const string ThrottlingPropertyName = "throttling";

        /// <summary>
        /// Holds the endpoint built on the first read of Endpoint; null until then.
        /// </summary>
        private IEndpoint endpoint;

        [ConfigurationProperty(UriPropertyName, IsRequired = true, DefaultValue = "http://localhost/Obrotro/")]
        [ServiceUriValidator]
        public virtual Uri Uri
        {
            get { return (Uri)this[UriPropertyName]; }
            set { this[UriPropertyName] = value; }
        }

        /// <summary>
        /// Falls back to windows when the attribute is absent; Endpoint copies the mode into the
        /// authentication settings it builds.
        /// </summary>
        [ConfigurationProperty(AuthenticationModePropertyName, IsRequired = false, DefaultValue = AuthenticationMode.windows)]
        public virtual AuthenticationMode Mode
        {
            get { return (AuthenticationMode)this[AuthenticationModePropertyName]; }
            set { this[AuthenticationModePropertyName] = value; }
        }

        [ConfigurationProperty(WsSecurityEnabledPropertyName, IsRequired = false, DefaultValue = false)]
        public virtual bool WsSecurityEnabled
        {
            get { return (bool)this[WsSecurityEnabledPropertyName]; }
            set { this[WsSecurityEnabledPropertyName] = value; }
        }

        /// <summary>
        /// Port sharing defaults to on, while WS-security defaults to off.
        /// </summary>
        [ConfigurationProperty(PortSharingEnabledPropertyName, IsRequired = false, DefaultValue = true)]
        public virtual bool PortSharingEnabled
        {
            get { return (bool)this[PortSharingEnabledPropertyName]; }
            set { this[PortSharingEnabledPropertyName] = value; }
        }

        /// <summary>
        /// Nullable with a null default, so an endpoint without the attribute passes null on to the
        /// built endpoint instead of a chosen transfer mode.
        /// </summary>
        [ConfigurationProperty(TransferModePropertyName, IsRequired = false, DefaultValue = null)]
        public virtual TransferMode? TransferMode
        {
            get { return (TransferMode?)this[TransferModePropertyName]; }
            set { this[TransferModePropertyName] = value; }
        }

        /// <summary>
        /// PositiveTimeSpanValidator checks both timeouts. The defaults, written as
        /// days.hours:minutes:seconds, are one minute to open and ten seconds to close.
        /// </summary>
        [ConfigurationProperty(OpenTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:01:00")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan OpenTimeout
        {
            get { return (TimeSpan)this[OpenTimeoutPropertyName]; }
            set { this[OpenTimeoutPropertyName] = value; }
        }

        [ConfigurationProperty(CloseTimeoutPropertyName, IsRequired = false, DefaultValue = "0.00:00:10")]
        [PositiveTimeSpanValidator]
        public virtual TimeSpan CloseTimeout
        {
            get { return (TimeSpan)this[CloseTimeoutPropertyName]; }
            set { this[CloseTimeoutPropertyName] = value; }
        }

        /// <summary>
        /// The nested elements have no setters. ConfigurationElement supplies an instance even when
        /// the element is absent, which is why Endpoint reads ServerCertificate.Certificate,
        /// Authorization and Throttling.ThrottlingSettings without null checks.
        /// </summary>
        [ConfigurationProperty(ServerCertificatePropertyName, IsRequired = false)]
        public virtual ExtendedCertificateElement ServerCertificate
        {
            get { return (ExtendedCertificateElement)this[ServerCertificatePropertyName]; }
        }

        [ConfigurationProperty(AuthorizationPropertyName, IsRequired = false)]
        public virtual RoleElementCollection Authorization
        {
            get { return (RoleElementCollection)this[AuthorizationPropertyName]; }
        }

        [ConfigurationProperty(ThrottlingPropertyName, IsRequired = false)]
        public virtual ThrottlingElement Throttling
        {
            get { return (ThrottlingElement)this[ThrottlingPropertyName]; }
        }

        public IEndpoint Endpoint
        {
            // The thumbprints of all roles are flattened into one list without duplicates: roles
            // with thumbprints A,B and B,C give A, B and C once each. The authorization manager
            // receives each role's definition. Because the result is kept, changes made to these
            // properties after the first read never reach the returned endpoint.
            get
            {
                // Built once and cached, as ClientEndpointElement does.
                return endpoint ?? (endpoint = new EndpointBase
                                               {
                                                   Uri = Uri,
                                                   WsSecurityEnabled = WsSecurityEnabled,
                                                   AuthenticationSettings = new AuthenticationSettingsBase
                                                                            {
                                                                                Mode = Mode,
                                                                                ServerCertificate = ServerCertificate.Certificate,
                                                                                CertificateThumbprints = Authorization.Entries().SelectMany(role => role.ThumbprintList).Distinct().ToList()
                                                                            },
                                                   AuthorizationManager = new AuthorizationManagerBase(Authorization.Entries().Select(role => role.RoleDefinition).ToList()),
                                                   OpenTimeout = OpenTimeout,
                                                   CloseTimeout = CloseTimeout,
                                                   TransferMode = TransferMode,
                                                   PortSharingEnabled = PortSharingEnabled,
                                                   ThrottlingSettings = Throttling.ThrottlingSettings
                                               });
            }
        }
    }
}
