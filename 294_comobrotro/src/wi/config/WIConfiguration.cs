using com.obrotro.wi.types;
using System;

namespace com.obrotro.wi.config
{
    /// <summary>
    /// Website configuration settings object.
    /// </summary>
    public class WIConfiguration : Configuration
    {
        /// <summary>
        /// Inclusive upper bound for WebSessionTimeout. The setter rejects anything above it.
        /// </summary>
        private const int MAX_WEB_SESSION_TIMEOUT = 524160;

        /// <summary>
        /// Constructor - sets default values.
        /// </summary>
        public WIConfiguration()
        {
            // Customize settings and framing start allowed. Every other flag keeps the bool
            // default of false, including IcaFileSigningEnabled, so the hash algorithm set below
            // has no effect until signing is enabled.
            this.AllowCustomizeSettings = true;
            this.AllowDisplayInFrames = true;
            // The groupings have private setters and are created once here. Callers change their
            // contents but cannot replace or null them.
            this.DesktopApplianceConfiguration = new DACConfiguration();
            this.ClientDeploymentConfiguration = new ClientDeploymentConfiguration();
            this.AccountSelfServiceConfiguration = new AccountSelfServiceConfiguration();
            this.IcaFileSigningHashAlgorithm = IcaFileSigningHashAlgorithm.SHA1;
            this.ClearTypeRemotingConfiguration = new ClearTypeRemotingConfiguration();
            this.AppAccessMethodConfiguration = new AppAccessMethodConfiguration();
        }

        /// <summary>
        /// Gets the desktop appliance config grouping.
        /// </summary>
        public DACConfiguration DesktopApplianceConfiguration { get; private set; }

        /// <summary>
        /// Gets the client deployment config grouping.
        /// </summary>
        public ClientDeploymentConfiguration ClientDeploymentConfiguration { get; private set; }

        /// <summary>
        /// Gets the account self-service config grouping.
        /// </summary>
        public AccountSelfServiceConfiguration AccountSelfServiceConfiguration { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow the customize settings function or not.
        /// </summary>
        public bool AllowCustomizeSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow the site to display within frames or not.
        /// </summary>
        public bool AllowDisplayInFrames { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to enable kiosk mode settings or not.
        /// </summary>
        public bool KioskMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether passthrough urls are allowed or not.
        /// </summary>
        public bool EnablePassthroughURLs { get; set; }

        /// <summary>
        /// Gets the app access method config grouping
        /// </summary>
        public AppAccessMethodConfiguration AppAccessMethodConfiguration { get; private set; }

        /// <summary>
        /// Gets or sets the multi launch timeout
        /// </summary>
        public int MultiLaunchTimeout
        {
            get
            {
                return multiLaunchTimeout;
            }
            set
            {
                // Zero passes and only negative values throw. On a throw the previous value stays
                // in place.
                if (value < 0)
                {
                    throw new ArgumentException("Multi launch timeout must be a positive value");
                }
                multiLaunchTimeout = value;
            }
        }

        /// <summary>
        /// Gets or sets the web session timeout
        /// </summary>
        public int WebSessionTimeout
        {
            get
            {
                return webSessionTimeout;
            }
            set
            {
                // Allowed range is 1 to MAX_WEB_SESSION_TIMEOUT inclusive. For example, 0 and
                // MAX_WEB_SESSION_TIMEOUT + 1 both throw and leave the stored value unchanged.
                if (value <= 0 || value > MAX_WEB_SESSION_TIMEOUT)
                {
                    throw new ArgumentException("Web session timeout was outside of allowed range");
                }
                webSessionTimeout = value;
            }
        }


        /// <summary>
        /// Gets the clear type remoting config grouping
        /// </summary>
        public ClearTypeRemotingConfiguration ClearTypeRemotingConfiguration { get; private set; }

        /// <summary>
        /// Gets or sets a flag indicating if the site should automatically launch the desktop
        /// </summary>
        public bool AutoLaunchDesktop { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the site should sign generated ICA files
        /// </summary>
        public bool IcaFileSigningEnabled { get; set; }

        /// <summary>
        /// Gets or sets the identification thumbprint of the certificate used to sign ICA files
        /// </summary>
        public string IcaFileSigningThumbPrint { get; set; }

        /// <summary>
        /// Gets or sets the hash algorithm to use for ICA file signing
        /// </summary>
        public IcaFileSigningHashAlgorithm IcaFileSigningHashAlgorithm { get; set; }

        /// <summary>
        /// Defaults are set on the fields directly and never pass through the setters. The default
        /// of 20 lies inside the WebSessionTimeout range.
        /// </summary>
        private int multiLaunchTimeout = 2;
        private int webSessionTimeout = 20;
    }
}
