using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a Gateway configuration element
    /// </summary>
    public class GatewayElement : ConfigurationElement
    {
        /// <summary>
        /// Name of the id attribute.
        /// </summary>
        private const string IDAttributeName = "id";

        /// <summary>
        /// Name of the name attribute.
        /// </summary>
        private const string NameAttributeName = "name";

        /// <summary>
        /// Name of the default attribute.
        /// </summary>
        private const string DefaultAttributeName = "default";

        /// <summary>
        /// Name of the edition attribute.
        /// </summary>
        private const string EditionAttributeName = "edition";

        /// <summary>
        /// Name of the version attribute.
        /// </summary>
        private const string VersionAttributeName = "version";

        /// <summary>
        /// Name of the auth attribute.
        /// </summary>
        private const string AuthAttributeName = "auth";

        /// <summary>
        /// Name of the SmartCard fallback attribute.
        /// </summary>
        private const string SmartCardFallbackAttributeName = "smartcardfallback";

        /// <summary>
        /// Name of the location element.
        /// </summary>
        private const string LocationElementName = "location";

        /// <summary>
        /// Name of deployment mode element.
        /// </summary>
        private const string DeploymentModeAttributeName = "deployment";

        /// <summary>
        /// Name of cluster nodes element.
        /// </summary>
        private const string ClusterNodesElementName = "clusternodes";

        /// <summary>
        /// Name of callback url element.
        /// </summary>
        private const string CallbackURLElementName = "callbackurl";

        /// <summary>
        /// Name of silent authentication urls element.
        /// </summary>
        private const string SilentAuthenticationURLsElementName = "silentauthenticationurls";

        /// <summary>
        /// Name of secure ticket authority urls element.
        /// </summary>
        private const string SecureTicketAuthorityURLsElementName = "secureticketauthorityurls";

        /// <summary>
        /// Name of the request ticket twoSTA attribute.
        /// </summary>
        private const string RequestTicketTwoSTAAttributeName = "requesttickettwosta";

        /// <summary>
        /// Name of the session reliability attribute.
        /// </summary>
        private const string SessionReliabilityAttributeName = "sessionreliability";

        /// <summary>
        /// Name of the IP address attribute.
        /// </summary>
        private const string IPAddressAttributeName = "ipaddress";

        /// <summary>
        /// Name of the RW mode attribute.
        /// </summary>
        private const string RWModeAttributeName = "rwmode";

        /// <summary>
        /// Gets or sets the identifying guid. This same guid will be present in apps which can consumer this gateway.
        /// </summary>
        [PathNameProperty]
        [ConfigurationProperty(IDAttributeName, IsKey = true, IsRequired = true, DefaultValue = "1")]
        public string ID
        {
            // Required, so a gateway read from a file has to give an id. The "1" default only
            // shows on gateways created in code, and all of them have it until an id is set.
            get { return (string) base[IDAttributeName]; }
            set { base[IDAttributeName] = value;  }
        }

        /// <summary>
        /// Get or sets name.
        /// </summary>
        [ConfigurationProperty(NameAttributeName, IsKey = false, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            // Required as well, so "_" is seen only on gateways created in code.
            get { return (string) base[NameAttributeName]; }
            set { base[NameAttributeName] = value; }
        }

        /// <summary>
        /// Get or sets the default nature of this gateway. if true, apps which do not point to a gateway
        /// will end up consuming this gateway for remote connections.
        /// </summary>
        [ConfigurationProperty(DefaultAttributeName, IsRequired = false, DefaultValue = "false")]
        public bool Default
        {
            // The "false" default converts to bool, so a gateway is only the default one when the
            // file sets this to true.
            get { return (bool)base[DefaultAttributeName]; }
            set { base[DefaultAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets gateway edition.
        /// </summary>
        [ConfigurationProperty(EditionAttributeName, IsRequired = false, DefaultValue = "Enterprise")]
        public string Edition
        {
            // Optional, so a gateway without an edition reads as "Enterprise".
            get { return (string)base[EditionAttributeName]; }
            set { base[EditionAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets gateway version.
        /// </summary>
        [ConfigurationProperty(VersionAttributeName, IsRequired = true, DefaultValue = "Version10_0_69_4")]
        public string Version
        {
            // Required and kept as a plain string with no parsing. The default version text only
            // appears on gateways created in code.
            get { return (string)base[VersionAttributeName]; }
            set { base[VersionAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets gateway auth.
        /// </summary>
        [ConfigurationProperty(AuthAttributeName, IsRequired = true, DefaultValue = "None")]
        public string Auth
        {
            // Required, so the "None" default is only seen on gateways made in code. This is a
            // string with no validator, so any text is accepted.
            get { return (string)base[AuthAttributeName]; }
            set { base[AuthAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets gateway smartCardFallback.
        /// </summary>
        [ConfigurationProperty(SmartCardFallbackAttributeName, IsRequired = false, DefaultValue = "None")]
        public string SmartCardFallback
        {
            // Optional, so a missing attribute reads as the string "None".
            get { return (string)base[SmartCardFallbackAttributeName]; }
            set { base[SmartCardFallbackAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets gateway IPAddress.
        /// </summary>
        [ConfigurationProperty(IPAddressAttributeName, IsKey = false, IsRequired = true, DefaultValue = "")]
        public string IPAddress
        {
            // Required, but an explicit empty attribute passes and reads as an empty string.
            get { return (string) base[IPAddressAttributeName];  }
            set { base[IPAddressAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets gateway rwmode.
        /// </summary>
        [ConfigurationProperty(RWModeAttributeName, IsKey = false, IsRequired = true, DefaultValue = "NONE")]
        public string RWMode
        {
            // Required, so the "NONE" default only shows on gateways built in code. Any text is
            // accepted.
            get { return (string) base[RWModeAttributeName]; }
            set { base[RWModeAttributeName] = value; }
        }

        /// <summary>
        /// Get or sets location element.
        /// </summary>
        [ConfigurationProperty(LocationElementName, IsRequired = true)]
        public LocationElement Location
        {
            // A required nested element, so a gateway without a location element fails to load.
            get { return (LocationElement) base[LocationElementName]; }
            set { base[LocationElementName] = value; }
        }

        /// <summary>
        /// Gets or sets deployment mode.
        /// </summary>
        [ConfigurationProperty(DeploymentModeAttributeName, IsRequired = true, DefaultValue = "Appliance")]
        public string DeploymentMode
        {
            // Required, so "Appliance" only appears on gateways created in code. There is no
            // validator, so any string is accepted.
            get { return (string) base[DeploymentModeAttributeName]; }
            set { base[DeploymentModeAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets cluster nodes element.
        /// </summary>
        [ConfigurationProperty(ClusterNodesElementName, IsRequired = false)]
        public ServerAddressElementCollection ClusterNodes
        {
            // Optional. When the file has no cluster nodes this reads as an empty collection, not
            // null.
            get { return (ServerAddressElementCollection)base[ClusterNodesElementName]; }
            set { base[ClusterNodesElementName] = value; }
        }

        /// <summary>
        /// Gets or sets callback url element.
        /// </summary>
        [ConfigurationProperty(CallbackURLElementName, IsRequired = false)]
        public string CallbackURL
        {
            // No default is given, so a missing callback url reads as an empty string rather than
            // null.
            get { return (string)base[CallbackURLElementName]; }
            set { base[CallbackURLElementName] = value; }
        }

        /// <summary>
        /// Gets or sets silent auth location collection.
        /// </summary>
        [ConfigurationProperty(SilentAuthenticationURLsElementName, IsRequired = false)]
        public LocationElementCollection SilentAuthenticationURLs
        {
            // Optional. When absent from the file it reads as an empty collection, not null.
            get { return (LocationElementCollection)base[SilentAuthenticationURLsElementName]; }
            set { base[SilentAuthenticationURLsElementName] = value; }
        }

        /// <summary>
        /// Gets or sets secure ticket auth location collection.
        /// </summary>
        [ConfigurationProperty(SecureTicketAuthorityURLsElementName, IsRequired = false)]
        public LocationElementCollection SecureTicketAuthorityURLs
        {
            // Same as the silent authentication urls: this is an empty collection when absent.
            get { return (LocationElementCollection)base[SecureTicketAuthorityURLsElementName]; }
            set { base[SecureTicketAuthorityURLsElementName] = value; }
        }

        /// <summary>
        /// Gets or sets session reliability flag.
        /// </summary>
        [ConfigurationProperty(SessionReliabilityAttributeName, IsRequired = false, DefaultValue = "false")]
        public bool SessionReliability
        {
            // Optional flag, off unless the file sets it to true.
            get { return (bool) base[SessionReliabilityAttributeName]; }
            set { base[SessionReliabilityAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets Request Ticket for second STA flag.
        /// </summary>
        [ConfigurationProperty(RequestTicketTwoSTAAttributeName, IsRequired = false, DefaultValue = "false")]
        public bool RequestTicketTwoSTA
        {
            // Optional flag, false unless the file sets it.
            get { return (bool)base[RequestTicketTwoSTAAttributeName]; }
            set { base[RequestTicketTwoSTAAttributeName] = value; }
        }
    }
}
