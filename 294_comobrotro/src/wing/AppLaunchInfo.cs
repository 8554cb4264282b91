/*
 * Wraps the inherited key/value parameter store of CommonAppLaunchInfo with typed properties that
 * describe one application launch. The constructor marks eleven keys as protected and seeds every
 * key a getter reads, so each getter's cast finds an entry of the expected type. Getters cast the
 * stored object back to its type. Setters go through the overridden setParameter, which refuses
 * writes to protected keys while IsProtected is true, so protected values must be set before
 * protection is switched on. ClientPrintingEnabled derives a tri-state value from the two printer
 * flags, and generateSessionSharingKey joins several settings and the caller's identity into one
 * dash-separated string.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

using System.Globalization;
using Utilities;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.types;
using com.obrotro.wing.config;


namespace com.obrotro.wing
{
    public class AppLaunchInfo : CommonAppLaunchInfo
    {
        public AppLaunchInfo()
        {
            // 'protect' a set of parameters;
            // when the LaunchInfo object is converted to an ICA file, these parameters can be
            // ignored as post-setting from Storefront is a security risk.
            protectedAttributes.Add(Key_colorDepth);
            protectedAttributes.Add(Key_encryptionLevel);
            protectedAttributes.Add(Key_audioQuality);
            protectedAttributes.Add(Key_accessToken);
            protectedAttributes.Add(Key_specialFolderRedirection);
            protectedAttributes.Add(Key_virtualCOMPortEnabled);
            protectedAttributes.Add(Key_comPortMapping);
            protectedAttributes.Add(Key_clientPrinterPortMapping);
            protectedAttributes.Add(Key_clientPrinterSpooling);
            protectedAttributes.Add(Key_displaySize);
            protectedAttributes.Add(Key_webSocketPort);

            // Defaults are written straight into parameters rather than through setParameter, so
            // the protection check does not run here. Value-type entries are boxed with the exact
            // type their getters unbox to; the durations use -1L so the (long) cast in
            // NameResolutionDuration succeeds, where a boxed int would throw InvalidCastException.
            // The access token starts as a GuestToken and its setter refuses null, so
            // generateSessionSharingKey can read AccountIdentity from it directly.
            parameters[Key_accessToken] = new GuestToken();
            parameters[Key_allowFontSmoothing] = null;
            parameters[Key_audioQuality] = null;
            parameters[Key_bandwidthProfile] = null;
            parameters[Key_cgpAddress] = null;
            parameters[Key_cgpEnabled] = false;
            parameters[Key_clientName] = "";
            parameters[Key_colorDepth] = ColorDepth.COLOR_TRUE;
            parameters[Key_comPortMapping] = null;
            parameters[Key_desktopRestartAllowed] = false;
            parameters[Key_displaySize] = AppDisplaySize.fromFullScreen();
            parameters[Key_encryptionLevel] = EncryptionLevel.BASIC;
            parameters[Key_includeClientName] = true;
            parameters[Key_internalServerAddress] = "";
            parameters[Key_isDesktop] = false;
            parameters[Key_keyPassthroughOption] = null;
            parameters[Key_launchReference] = null;
            parameters[Key_locale] = DefaultCulture;
            parameters[Key_mpsConnection] = null;
            parameters[Key_nameResolutionDuration] = -1L;
            // Starts as an AUTO proxy specification, the same default that ClientProxyPolicy and
            // ClientProxyRule begin with.
            parameters[Key_networkProxy] = new SimpleProxySpecification(ProxyType.AUTO);
            parameters[Key_overlayCredentials] = true;
            parameters[Key_publishedDisplaySize] = AppDisplaySize.fromFullScreen();
            parameters[Key_serverAddress] = null;
            parameters[Key_sessionSharingKey] = null;
            parameters[Key_specialFolderRedirection] = false;
            parameters[Key_sslAddress] = null;
            parameters[Key_sslConnectionMode] = null;
            parameters[Key_sslEnabled] = false;
            parameters[Key_ticketRequestDuration] = -1L;
            parameters[Key_usePassthroughAuth] = false;
            parameters[Key_useSmartcardAuth] = false;
            parameters[Key_useSSPIAuth] = false;
            parameters[Key_virtualCOMPortEnabled] = true;
            parameters[Key_clientPrinterPortMapping] = null;
            parameters[Key_clientPrinterSpooling] = null;
            parameters[Key_webSocketPort] = null;
        }
        /// <summary>
        /// Typed as ServiceLocation, unlike the ServiceAddress-typed SSL, CGP and MPS entries;
        /// whatever is stored under this key must be a ServiceLocation or null, or the getter's
        /// cast throws.
        /// </summary>
        public ServiceLocation ServerAddress
        {
            get { return (ServiceLocation)getParameter(Key_serverAddress); }
            set { setParameter(Key_serverAddress, value); }
        }

        /// <summary>
        /// The non-nullable bool getters unbox directly, so they depend on the constructor having
        /// seeded a boolean; a null stored under one of these keys would throw on read.
        /// </summary>
        public bool IncludeClientName
        {
            get { return (bool)getParameter(Key_includeClientName); }
            set { setParameter(Key_includeClientName, value); }
        }

        public string ClientName
        {
            get { return (string)getParameter(Key_clientName); }
            set { setParameter(Key_clientName, value); }
        }

        public string LaunchReference
        {
            get { return (string)getParameter(Key_launchReference); }
            set { setParameter(Key_launchReference, value); }
        }

        /// <summary>
        /// Null is rejected before setParameter runs, so a null token throws ArgumentException even
        /// on a protected object, while a non-null token on a protected object throws
        /// InvalidOperationException instead.
        /// </summary>
        public AccessToken AccessToken
        {
            get { return (AccessToken)getParameter(Key_accessToken); }
            set 
            {
                if (value == null)
                    throw new ArgumentException("Access Token must be non-null");
                setParameter(Key_accessToken, value); 
            }
        }

        public bool OverlayCredentialsWithTicket
        {
            get { return (bool)getParameter(Key_overlayCredentials); }
            set { setParameter(Key_overlayCredentials, value); }
        }

        /// <summary>
        /// A protected key: once IsProtected is true this setter throws, even when the new value
        /// equals the current one.
        /// </summary>
        public ColorDepth ColorDepth
        {
            get { return (ColorDepth)getParameter(Key_colorDepth); }
            set 
            {
                if (value == null)
                    throw new ArgumentException("Color depth must be non-null");
                setParameter(Key_colorDepth, value); 
            }
        }

        /// <summary>
        /// Not in the protected set, unlike DisplaySize, so it stays writable while the object is
        /// protected.
        /// </summary>
        public AppDisplaySize PublishedDisplaySize
        {
            get { return (AppDisplaySize)getParameter(Key_publishedDisplaySize); }
            set 
            {
                if (value == null)
                    throw new ArgumentException("Display size must be non-null");
                setParameter(Key_publishedDisplaySize, value); 
            }
        }

        public AppDisplaySize DisplaySize
        {
            get { return (AppDisplaySize)getParameter(Key_displaySize); }
            set
            {
                // The only null-rejecting setter that also writes an error trace before it throws.
                if (value == null)
                {

                    WingTraceHelper.Tracer.WriteError("Attempted to set null display size!");
                    throw new ArgumentException("Display size must be non-null");
                }
                    
                setParameter(Key_displaySize, value); 
            }
        }

        /// <summary>
        /// Protected but accepts null; it starts null, and generateSessionSharingKey then writes an
        /// empty field for it.
        /// </summary>
        public AudioQuality AudioQuality
        {
            get { return (AudioQuality)getParameter(Key_audioQuality); }
            set { setParameter(Key_audioQuality, value); }
        }

        public BandwidthProfile BandwidthProfile
        {
            get { return (BandwidthProfile)getParameter(Key_bandwidthProfile); }
            set { setParameter(Key_bandwidthProfile, value); }
        }

        public bool SSLEnabled
        {
            get { return (bool)getParameter(Key_sslEnabled); }
            set { setParameter(Key_sslEnabled, value); }
        }

        public ServiceAddress SSLAddress
        {
            get { return (ServiceAddress)getParameter(Key_sslAddress); }
            set { setParameter(Key_sslAddress, value); }
        }

        public SSLConnectionMode SSLConnectionMode
        {
            get { return (SSLConnectionMode)getParameter(Key_sslConnectionMode); }
            set { setParameter(Key_sslConnectionMode, value); }
        }

        public EncryptionLevel EncryptionLevel
        {
            get { return (EncryptionLevel)getParameter(Key_encryptionLevel); }
            set 
            {
                if (value == null)
                    throw new ArgumentException("Encryption level must be non-null");
                setParameter(Key_encryptionLevel, value); 
            }
        }

        /// <summary>
        /// Nullable and protected; seeded true, while COMPortMappingEnabled and both printer flags
        /// start null and SpecialFolderRedirectionEnabled starts false.
        /// </summary>
        public bool? VirtualCOMPortEnabled
        {
            get { return (bool?)getParameter(Key_virtualCOMPortEnabled); }
            set { setParameter(Key_virtualCOMPortEnabled, value); }
        }

        public KeyPassthroughOption KeyPassthroughOption
        {
            get { return (KeyPassthroughOption)getParameter(Key_keyPassthroughOption); }
            set { setParameter(Key_keyPassthroughOption, value); }
        }

        public ProxySpecification NetworkProxy
        {
            get { return (ProxySpecification)getParameter(Key_networkProxy); }
            set 
            {
                if (value == null)
                    throw new ArgumentException("Network proxy must be non-null");
                setParameter(Key_networkProxy, value); 
            }
        }

        public bool CGPEnabled
        {
            get { return (bool)getParameter(Key_cgpEnabled); }
            set { setParameter(Key_cgpEnabled, value); }
        }

        public ServiceAddress CGPAddress
        {
            get { return (ServiceAddress)getParameter(Key_cgpAddress); }
            set { setParameter(Key_cgpAddress, value); }
        }

        public ServiceAddress MPSConnectionUsed
        {
            get { return (ServiceAddress)getParameter(Key_mpsConnection); }
            set { setParameter(Key_mpsConnection, value); }
        }

        /// <summary>
        /// Seeded as an empty string, and this setter refuses null, so it cannot be set to null
        /// through this property.
        /// </summary>
        public string InternalServerAddress
        {
            get { return (string)getParameter(Key_internalServerAddress); }
            set
            {
                if (value == null)
                    throw new ArgumentException("Internal server address must be non-null");
                setParameter(Key_internalServerAddress, value);
            }
        }

        public bool? COMPortMappingEnabled
        {
            get { return (bool?)getParameter(Key_comPortMapping); }
            set { setParameter(Key_comPortMapping, value); }
        }

        public bool? SpecialFolderRedirectionEnabled
        {
            get { return (bool?)getParameter(Key_specialFolderRedirection); }
            set { setParameter(Key_specialFolderRedirection, value); }
        }

        public ClearTypeRemoting AllowFontSmoothing
        {
            get { return (ClearTypeRemoting)getParameter(Key_allowFontSmoothing); }
            set { setParameter(Key_allowFontSmoothing, value); }
        }

        public bool UseSmartCardAuth
        {
            get { return (bool)getParameter(Key_useSmartcardAuth); }
            set { setParameter(Key_useSmartcardAuth, value); }
        }

        public bool UsePassthroughAuth
        {
            get { return (bool)getParameter(Key_usePassthroughAuth); }
            set { setParameter(Key_usePassthroughAuth, value); }
        }

        public bool UseSSPIAuth
        {
            get { return (bool)getParameter(Key_useSSPIAuth); }
            set { setParameter(Key_useSSPIAuth, value); }
        }

        public bool IsDesktop
        {
            get { return (bool)getParameter(Key_isDesktop); }
            set { setParameter(Key_isDesktop, value); }
        }

        public bool IsDesktopRestartAllowed
        {
            get { return (bool)getParameter(Key_desktopRestartAllowed); }
            set { setParameter(Key_desktopRestartAllowed, value); }
        }

        public long NameResolutionDuration
        {
            get { return (long)getParameter(Key_nameResolutionDuration); }
            set { setParameter(Key_nameResolutionDuration, value); }
        }

        public long TicketRequestDuration
        {
            get { return (long)getParameter(Key_ticketRequestDuration); }
            set { setParameter(Key_ticketRequestDuration, value); }
        }

        public CultureInfo Locale
        {
            get { return (CultureInfo)getParameter(Key_locale); }
            set { setParameter(Key_locale, value); }
        }

        /// <summary>
        /// Held as a string rather than a number, protected, and null until set.
        /// </summary>
        public string WebSocketPort
        {
            get { return (string)getParameter(Key_webSocketPort); }
            set { setParameter(Key_webSocketPort, value); }
        }

        /// <summary>
        /// Prefixes a fixed label and a line break to whatever base.ToString returns.
        /// </summary>
        public override string ToString()
        {
            string result = "AppLaunchInfo\nDerived from ";

            result += base.ToString();

            return result;
        }

        /// <summary>
        /// Every property setter in this class goes through here. A key in protectedAttributes
        /// cannot change while IsProtected is true: with protection on, assigning ColorDepth throws
        /// InvalidOperationException and leaves the stored value unchanged, but assigning
        /// ClientName still succeeds. New setters must call this rather than write parameters
        /// directly, or they bypass the check.
        /// </summary>
        protected internal override void setParameter(string key, object value)
        {
          
            if (IsProtected && protectedAttributes.Contains(key))
                throw new System.InvalidOperationException("This value cannot be modified, as the object is protected. To set a value, call setProtected(false) first!");

            parameters[key] = value;
        }

        /// <summary>
        /// Defaults to false, so a new instance accepts every setter; setting it back to false
        /// allows protected keys to be changed again.
        /// </summary>
        public bool IsProtected { get; set; }

        public string SessionSharingKey
        {
            get { return (string)getParameter(Key_sessionSharingKey); }
            set { setParameter(Key_sessionSharingKey, value); }
        }

        public bool? ClientPrinterPortMapping
        {
            get { return (bool?)getParameter(Key_clientPrinterPortMapping); }
            set { setParameter(Key_clientPrinterPortMapping, value); }
        }

        public bool? ClientPrinterSpooling
        {
            get { return (bool?)getParameter(Key_clientPrinterSpooling); }
            set { setParameter(Key_clientPrinterSpooling, value); }
        }

        /// <summary>
        /// Returns null only when both printer flags are null; otherwise it is true if either flag
        /// is true. For example, port mapping false with spooling null gives false, and port
        /// mapping null with spooling true gives true. It is computed on each read and never
        /// stored.
        /// </summary>
        public bool? ClientPrintingEnabled
        {
            get  
            {
                bool? ppm = this.ClientPrinterPortMapping;
                bool? spool = this.ClientPrinterSpooling;

                return (ppm.HasValue || spool.HasValue)
                    ? (ppm.HasValue && ppm.Value) || (spool.HasValue && spool.Value)
                    : null;
                
            }
        }

        /// <summary>
        /// Joins eleven fields in a fixed order with dashes: color depth, encryption level, audio
        /// quality, identity authority, identity account, publisher name, then special folder
        /// redirection, virtual COM port, COM port mapping and the two printer flags. Launch infos
        /// that agree on these fields produce the same key; other settings, such as display size or
        /// server address, do not affect it. The result is returned, not stored under
        /// SessionSharingKey.
        /// </summary>
        public string generateSessionSharingKey()
        {
            AccountIdentity accountIdentity = AccessToken.AccountIdentity;
            string identityDomain;
            string identityName;
            // Without an account identity, the two identity fields become Anonymous and Client, so
            // every identity-less launch shares those two fields.
            if (accountIdentity == null)
            {
                identityDomain = "Anonymous";
                identityName = "Client";
            }
            else
            {
                identityDomain = accountIdentity.getAuthority("");
                identityName = accountIdentity.getAccount("");
            }
            // A null value contributes an empty field, so the number of dashes stays the same;
            // with only ColorDepth null, the key starts with a dash.
            string colorDepthStr = ColorDepth == null ? "" : ColorDepth.ToICAString();
            string encryptionLevelStr = EncryptionLevel == null ? "" : EncryptionLevel.convertToSessionKey();
            string audioQualityStr = AudioQuality == null ? "" : AudioQuality.convertToSessionKey();
            string publisherNameStr = PublisherName == null ? "" : PublisherName;
            string specialFolderRedEnabled = ICAConstants.boolToIcaConstant(SpecialFolderRedirectionEnabled,"");
            string virtualCOMPortEnabled = ICAConstants.boolToIcaConstant(VirtualCOMPortEnabled, "");
            string comPortMappingEnabled = ICAConstants.boolToIcaConstant(COMPortMappingEnabled, "");
            string clientPrinterPortMapping = ICAConstants.boolToIcaConstant(ClientPrinterPortMapping, "");
            string clientPrinterSpooling = ICAConstants.boolToIcaConstant(ClientPrinterSpooling, "");
            return colorDepthStr + "-" + encryptionLevelStr + "-" + audioQualityStr + "-" + 
                            identityDomain + "-" + identityName + "-" + publisherNameStr + "-" + 
                            specialFolderRedEnabled + "-" + virtualCOMPortEnabled + "-" + comPortMappingEnabled + "-" + 
                            clientPrinterPortMapping + "-" + clientPrinterSpooling; 
        }
        
        /// <summary>
        /// Per-instance set filled in the constructor. The field initializer runs before the
        /// constructor body, so the Add calls there find the set already allocated. Keys that are
        /// not in this set can always be written through setParameter.
        /// </summary>
        private readonly HashSet<string> protectedAttributes = new HashSet<string>();
        
        /// <summary>
        /// Computed once for the type. If CultureInfoUtilities.Parse returns null for "en", the
        /// current UI culture at type initialization is used, and every instance shares that
        /// choice.
        /// </summary>
        private static readonly CultureInfo DefaultCulture =
            CultureInfoUtilities.Parse("en") ?? CultureInfo.CurrentUICulture;
        /// <summary>
        /// These strings are the keys into the inherited parameters store. Each property reads and
        /// writes only its own key, and subclasses can use the same keys, so changing a string
        /// changes the stored key for all of them.
        /// </summary>
        protected static readonly string Key_clientPrinterPortMapping = "ClientPrinterPortMapping";
        protected static readonly string Key_clientPrinterSpooling = "ClientPrinterSpooling";

        protected static readonly string Key_serverAddress = "ServerAddress";
        protected static readonly string Key_includeClientName = "IncludeClientName";
        protected static readonly string Key_clientName = "ClientName";
        protected static readonly string Key_launchReference = "LaunchReference";
        protected static readonly string Key_accessToken = "AccessToken";
        protected static readonly string Key_overlayCredentials = "OverlayCredentials";
        protected static readonly string Key_colorDepth = "ColorDepth";
        protected static readonly string Key_publishedDisplaySize = "PublishedDisplaySize";
        protected static readonly string Key_displaySize = "DisplaySize";
        protected static readonly string Key_audioQuality = "AudioQuality";
        protected static readonly string Key_bandwidthProfile = "BandwidthProfile";
        protected static readonly string Key_sslEnabled = "SSLEnabled";
        protected static readonly string Key_sslConnectionMode = "SSLConnectionMode";
        protected static readonly string Key_sslAddress = "SSLAddress";
        protected static readonly string Key_encryptionLevel = "EncryptionLevel";
        protected static readonly string Key_networkProxy = "NetworkProxy";
        protected static readonly string Key_cgpEnabled = "CGPEnabled";
        protected static readonly string Key_cgpAddress = "CGPAddress";
        protected static readonly string Key_mpsConnection = "MPSConnection";
        protected static readonly string Key_internalServerAddress = "InternalServerAddress";
        protected static readonly string Key_comPortMapping = "COMPortMapping";
        protected static readonly string Key_specialFolderRedirection = "SpecialFolderRedirection";
        protected static readonly string Key_allowFontSmoothing = "AllowFontSmoothing";
        protected static readonly string Key_useSmartcardAuth = "UseSmartcardAuth";
        protected static readonly string Key_usePassthroughAuth = "UsePassthroughAuth";
        protected static readonly string Key_useSSPIAuth = "UseSSPIAuth";
        protected static readonly string Key_keyPassthroughOption = "KeyPassthroughOption";
        protected static readonly string Key_virtualCOMPortEnabled = "VirtualCOMPortEnabled";
        protected static readonly string Key_isDesktop = "IsDesktop";
        protected static readonly string Key_nameResolutionDuration = "NameResolutionDuration";
        protected static readonly string Key_ticketRequestDuration = "TicketRequestDuration";
        protected static readonly string Key_locale = "Locale";
        protected static readonly string Key_desktopRestartAllowed = "DesktopRestartAllowed";
        protected static readonly string Key_sessionSharingKey = "SessionSharingKey";
        protected static readonly string Key_webSocketPort = "WebSocketPort";
    }
}
