/*
 * Gathers the text names of configuration settings as public static fields of a single class,
 * which has no methods or instance state. For some settings it also lists the literal values they
 * accept, each placed straight after the key it belongs to, such as the credential format values
 * after the credential format key. Most members are static readonly strings read at run time. One
 * member is a compile-time constant, and two are integers. Several values end in an underscore, so
 * any text appended to them stays separated by it.
 */
using System.Xml.Serialization;

namespace com.obrotro.wi.config
{
    /// <summary>
    /// Holds the names and allowed values of the configuration settings.
    /// </summary>
    public class ConfigurationKeys
    {
        /// <summary>
        /// This is the only const member. Its value is copied into every assembly that compiles
        /// against it, so changing it means rebuilding those assemblies. It can also serve in
        /// switch case labels and attribute arguments, where the static readonly fields below
        /// cannot. Its value ends with "BypassDuration", the value of Farm_BypassDuration, so a
        /// test on the end of a key would match both.
        /// </summary>
        public const string Farm_AllFailedBypassDuration = "AllFailedBypassDuration";

        //====================================================
        //
        //  GLOBAL CONFIGURATION DATA
        //
        //====================================================

        public static readonly string ConfKey_ServerCommunicationAttempts = "ServerCommunicationAttempts";

        public static readonly string ConfKey_CommunicationTimeout = "CommunicationTimeout";
        public static readonly string ConfKey_ConnectionTimeout = "ConnectionTimeout";
        /// <summary>
        /// The value "EnableFileTypeAssociation" differs from the field name. Renaming the field
        /// leaves the stored setting name unchanged, and editing the value changes which setting is
        /// read. The same holds for every key below whose value and field name disagree.
        /// </summary>
        public static readonly string ConfKey_EnableFTA = "EnableFileTypeAssociation";
        public static readonly string ConfKey_PooledSockets = "PooledSockets";

        public static readonly string ConfKey_AllowFontSmoothing            = "AllowFontSmoothing";
        public static readonly string ConfKey_AllowDisplayInFrames			= "AllowDisplayInFrames";
        public static readonly string ConfKey_OverlayAutologonCredsWithTicket = "OverlayAutologonCredsWithTicket";
        public static readonly string ConfKey_RequireLaunchReference = "RequireLaunchReference";

        //=====================================================
        //  Authentication Configuration Screen
        //=====================================================
        public static readonly string ConfKey_AuthenticationMethods = "WIAuthenticationMethods";
        public static readonly string ConfKey_LoginDomains = "LoginDomains";
        public static readonly string ConfKey_DomainSelection = "DomainSelection";
        public static readonly string ConfKey_UPNSuffixes = "UPNSuffixes";

        // Added for WI 4.6
        public static readonly string ConfKey_HideDomainField = "HideDomainField";
        public static readonly string ConfKey_RestrictDomains = "RestrictDomains";

        /// <summary>
        /// The three accepted values All, UPN and DomainUsername follow this key. They are plain
        /// strings, so nothing in this class stops some other text from being stored under it.
        /// </summary>
        public static readonly string ConfKey_CredentialFormat = "CredentialFormat";
        public static readonly string CredentialFormat_All = "All";
        public static readonly string CredentialFormat_UPN = "UPN";
        public static readonly string CredentialFormat_DomainUsername = "DomainUsername";

        public static readonly string ConfKey_AddressResolutionType = "AddressResolutionType";

        //=====================================================
        //I2LXML
        //=====================================================
        public static readonly string ConfKey_AllowCustomizeSettings = "AllowCustomizeSettings";
        
        /// <summary>
        /// These nine keys, eight beginning with ClientIca or ClientStreaming plus
        /// ClientDefaultURL, are separate fields with no collection grouping them here, so a new
        /// one needs its own field.
        /// </summary>
        public static readonly string ConfKey_ClientStreamingWin32         = "ClientStreamingWin32";
        public static readonly string ConfKey_ClientIcaWin32               = "ClientIcaWin32";
        public static readonly string ConfKey_ClientIcaSolarisSparc        = "ClientIcaSolarisSparc";
        public static readonly string ConfKey_ClientIcaSolarisX86          = "ClientIcaSolarisX86";
        public static readonly string ConfKey_ClientIcaLinuxX86            = "ClientIcaLinuxX86";
        public static readonly string ConfKey_ClientIcaIbmAix              = "ClientIcaIbmAix";
        public static readonly string ConfKey_ClientIcaHpUxUnix            = "ClientIcaHpUxUnix"; // to reflect what is in the template file
        public static readonly string ConfKey_ClientIcaMac                 = "ClientIcaMac"; // to reflect what is in the template file
        public static readonly string ConfKey_ClientDefaultURL             = "ClientDefaultURL";
 
        public static readonly string ConfKey_LoginType                    = "LoginType";

        public static readonly string ConfKey_NDSContextLookupLoadbalancing = "NDSContextLookupLoadbalancing";
        public static readonly string ConfKey_NDSContextLookupServers = "NDSContextLookupServers";
        public static readonly string ConfKey_NDSTreeName = "NDSTreeName";
        /// <summary>
        /// The field says PreferredContext but the value is "SearchContextList". Search by the
        /// value when tracing where this setting is stored.
        /// </summary>
        public static readonly string ConfKey_PreferredContext = "SearchContextList";

        /// <summary>
        /// The value "AlternateAddress" is shorter than the field name and drops the word Control.
        /// </summary>
        public static readonly string ConfKey_AlternateAddressControl = "AlternateAddress";
        public static readonly string ConfKey_AllowDynamicGateways = "AllowDynamicGateways";
        public static readonly string ConfKey_TwoFactorPasswordIntegration = "TwoFactorPasswordIntegration";

        //I2LR3
        public static readonly string ConfKey_TwoFactorUseFullyQualifiedUserNames = "TwoFactorUseFullyQualifiedUserNames";

        //====================================================
        //  APPLICATION ACCESS METHODS CONFIGURATION CONTROLS
        //====================================================

        public static readonly string ConfKey_AppAccessMethod = "ApplicationAccessMethods";
        public static readonly string ConfKey_EnablePassthroughURLs = "EnablePassthroughURLs";
        public static readonly string ConfKey_AutoLaunchDesktop = "AutoLaunchDesktop";
        /// <summary>
        /// This key and the next two have values that spell out IcaFileSigning in full, while the
        /// field names shorten it. Tracing by the values finds the stored settings.
        /// </summary>
        public static readonly string ConfKey_IcaFileSigning = "IcaFileSigningEnabled";
        public static readonly string ConfKey_IcaFileThumbPrint = "IcaFileSigningCertificateThumbprint";
        public static readonly string ConfKey_IFSHashAlgorithm = "IcaFileSigningHashAlgorithm";

        //====================================================
        //  GLOBAL FARM AUTHENTICATION TYPE CONTROLS
        //====================================================

        public static readonly string AuthenticationTypeKey_Anonymous                   = "Anonymous";
        /// <summary>
        /// The value "CertificateSingleSignOn" begins with the text of Certificate and ends with
        /// the text of SingleSignOn. A start or end match on either shorter value would also catch
        /// this one, so only whole-string comparison tells the three apart.
        /// </summary>
        public static readonly string AuthenticationTypeKey_CertificateSingleSignOn     = "CertificateSingleSignOn";
        public static readonly string AuthenticationTypeKey_Certificate                 = "Certificate";
        public static readonly string AuthenticationTypeKey_SingleSignOn                = "SingleSignOn";
        public static readonly string AuthenticationTypeKey_Explicit                    = "Explicit"; // used for UserAvailability

        //====================================================
        //  ADDRESS MAPPING TABS CONFIGURATION
        //====================================================

        public static readonly string ConfKey_ClientAddressMap = "ClientAddressMap";
        public static readonly string ConfKey_ServerAddressMap = "ServerAddressMap";
        /// <summary>
        /// The value "InternalServerAddressMap" ends with "ServerAddressMap", the value of the key
        /// above, so only whole-string comparison separates them.
        /// </summary>
        public static readonly string ConfKey_InternalServerAddressMap = "InternalServerAddressMap";

        //====================================================
        //  ADVANCED TAB CONFIGURATION CONTROLS
        //====================================================
        public static readonly string ConfKey_ClientProxy                   = "ClientProxy";
        /// <summary>
        /// Accepted values for the ClientProxy key follow. They run through Secure, and
        /// RADESessionURL after them is a separate key.
        /// </summary>
        public static readonly string ClientProxyKey_Auto                   = "Auto";
        public static readonly string ClientProxyKey_Client                 = "Client";
        public static readonly string ClientProxyKey_None                   = "None";
        /// <summary>
        /// "SOCKS" is all upper case while its neighbours are mixed case, so a case-sensitive
        /// comparison has to use it exactly as written.
        /// </summary>
        public static readonly string ClientProxyKey_Socks                  = "SOCKS";
        public static readonly string ClientProxyKey_Secure                 = "Secure";
        public static readonly string ConfKey_RADESessionURL                = "RADESessionURL";
                                                                            
        public static readonly string ConfKey_EnableServerLoadBalancing     = "EnableServerLoadBalancing";  
        public static readonly string ConfKey_EnableSTALoadBalancing        = "EnableSTALoadBalancing";
        public static readonly string ConfKey_BypassFailedSTADuration           = "BypassFailedSTADuration";
        public static readonly string ConfKey_IgnoreClientProvidedClientAddress = "IgnoreClientProvidedClientAddress";
        public static readonly string ConfKey_ShowClientInstallCaption           = "ShowClientInstallCaption";
        public static readonly string ConfKey_RequestICAClientSecureChannel = "RequestICAClientSecureChannel";
        /// <summary>
        /// Each of the three values for RequestICAClientSecureChannel joins two words with a
        /// hyphen, and the hyphen is part of the value. "TLS-GovCiphers" is the only one that does
        /// not end in "AnyCiphers".
        /// </summary>
        public static readonly string RequestICAClientSecureChannel_TLS      = "TLS-GovCiphers";
        public static readonly string RequestICAClientSecureChannel_SSL      = "SSL-AnyCiphers";
        public static readonly string RequestICAClientSecureChannel_Detect   = "Detect-AnyCiphers";

        public static readonly string ConfKey_LaunchClients                 = "LaunchClients";
        /// <summary>
        /// The launch client values also contain hyphens. "ICA-Local" and "ICA-Java" share the
        /// start "ICA-", so a test on that start alone matches both.
        /// </summary>
        public static readonly string LaunchClients_ICALocal                = "ICA-Local";
        public static readonly string LaunchClients_ICAJava                 = "ICA-Java";
        public static readonly string LaunchClients_RDPEmbedded             = "RDP-Embedded";
        /// <summary>
        /// The value "EnableWizardAutoMode" differs from the field name, which spells ClientWizard
        /// and Auto_Mode with underscores.
        /// </summary>
        public static readonly string ConfKey_Enable_ClientWizard_Auto_Mode = "EnableWizardAutoMode";
        public static readonly string ConfKey_JavaClientPackages            = "JavaClientPackages";
        /// <summary>
        /// Nine package values for the JavaClientPackages key follow, through ZeroLatency, and
        /// AllowCustomizeJavaClientPackages after them is a separate key.
        /// </summary>
        public static readonly string JavaClientPackages_Seamless           = "Seamless";
        public static readonly string JavaClientPackages_PrinterMapping     = "PrinterMapping";
        public static readonly string JavaClientPackages_CryptoJ            = "CryptoJ";
        /// <summary>
        /// This has the same text as Transport_SSL. A stored "SSL" compares equal to both fields,
        /// so string equality alone cannot tell which one it came from.
        /// </summary>
        public static readonly string JavaClientPackages_SSL                = "SSL";
        public static readonly string JavaClientPackages_Audio              = "Audio";
        public static readonly string JavaClientPackages_ClientDriveMapping = "ClientDriveMapping";
        public static readonly string JavaClientPackages_Clipboard          = "Clipboard";
        public static readonly string JavaClientPackages_SecureICA          = "SecureICA";
        public static readonly string JavaClientPackages_ZeroLatency        = "ZeroLatency";
        public static readonly string ConfKey_AllowCustomizeJavaClientPackages = "AllowCustomizeJavaClientPackages";

        //==================================
        //USER PASSWORD CHANGE                            
        //==================================
        public static readonly string ConfKey_AllowUserPasswordChange = "AllowUserPasswordChange";
        public static readonly string ConfKey_PNAChangePasswordMethod = "PNAChangePasswordMethod";
        /// <summary>
        /// "Never" is also the value of ShowPasswordExpiryWarning_Never. The two fields hold equal
        /// strings, so swapping them in a comparison gives the same result.
        /// </summary>
        public static readonly string AllowUserPasswordChange_Never = "Never";
        /// <summary>
        /// Unlike its neighbours, this value has a hyphen and a lower-case second word:
        /// "Expired-only", not "ExpiredOnly".
        /// </summary>
        public static readonly string AllowUserPasswordChange_ExpiredOnly = "Expired-only";
        public static readonly string AllowUserPasswordChange_Always = "Always";

        public static readonly string ConfKey_ShowPasswordExpiryWarning = "ShowPasswordExpiryWarning";
        /// <summary>
        /// This is the same text as AllowUserPasswordChange_Never, and it belongs to a different
        /// key.
        /// </summary>
        public static readonly string ShowPasswordExpiryWarning_Never = "Never";
        public static readonly string ShowPasswordExpiryWarning_WindowsPolicy = "WindowsPolicy";
        public static readonly string ShowPasswordExpiryWarning_Custom = "Custom";
        public static readonly string ConfKey_PasswordExpiryWarningPeriod = "PasswordExpiryWarningPeriod";
        public static readonly string ConfKey_AllowUserAccountUnlock = "AllowUserAccountUnlock";
        public static readonly string ConfKey_AllowUserPasswordReset = "AllowUserPasswordReset";
        public static readonly string ConfKey_AccountSelfServiceUrl = "AccountSelfServiceUrl";   
        
        //================================================
        //SITE ACCESS SETTINGS
        //================================================
        
        public static readonly string Transport_HTTP = "HTTP";
        public static readonly string Transport_SSL = "SSL";
        /// <summary>
        /// "HTTPS" begins with "HTTP", the value of Transport_HTTP, so checking only the start of a
        /// transport value would take HTTPS for HTTP.
        /// </summary>
        public static readonly string Transport_HTTPS = "HTTPS";

        // I2L5
        public static readonly string ConfKey_AdditionalExplicitAuthentication      = "AdditionalExplicitAuthentication";
        public static readonly string ConfKey_EnableLegacyICAClientSupport          = "EnableLegacyICAClientSupport";
        public static readonly string ConfKey_EnableWorkspaceControl                = "EnableWorkspaceControl";
        public static readonly string ConfKey_ReconnectAtLogin                      = "ReconnectAtLogin";
        public static readonly string ConfKey_AllowCustomizeReconnectAtLogin        = "AllowCustomizeReconnectAtLogin";
        public static readonly string ConfKey_ReconnectButton                       = "ReconnectButton";
        public static readonly string ConfKey_AllowCustomizeReconnectButton         = "AllowCustomizeReconnectButton";
        public static readonly string ConfKey_EnableLogoffApplications              = "EnableLogoffApplications";
        public static readonly string ConfKey_AllowCustomizeLogoff                  = "AllowCustomizeLogoff";
        public static readonly string ConfKey_OverrideIcaClientname					= "OverrideIcaClientname"; //I2L5SP1
        public static readonly string ConfKey_RequestedHighColorIcons               = "RequestedHighColorIcons"; //I2L5SP1R1
        public static readonly string ConfKey_ErrorCallbackURL                      = "ErrorCallbackURL"; //I2L5SP1R1
        //I2L6
        public static readonly string ConfKey_SiteLayout                            = "UserInterfaceLayout";
        public static readonly string ConfKey_UserInterfaceMode                     = "UserInterfaceMode";
        public static readonly string ConfKey_UserInterfaceBranding                 = "UserInterfaceBranding";
        public static readonly string ConfKey_BrandingColor                         = "BrandingColor";
        public static readonly string ConfKey_HeadingImage                          = "HeadingImage";
        public static readonly string ConfKey_CompactHeaderImage                    = "CompactHeaderImage";
        public static readonly string ConfKey_DefaultCustomTextLocale               = "DefaultCustomTextLocale";
        /// <summary>
        /// This value and FooterText_ end in an underscore, so joining text after them keeps a
        /// separator. For example, "WelcomeMessage_" followed by "en" gives "WelcomeMessage_en".
        /// </summary>
        public static readonly string ConfKey_WelcomeMessagePrefix                  = "WelcomeMessage_";
        public static readonly string ConfKey_FooterTextPrefix                      = "FooterText_";

        // To support Password Changing using two flavors of NDS Active Gateway.
        // Flavor One: WCF Web ServerV II based AGE.
        public static readonly string ConfKey_EnableKerberosToMPS = "EnableKerberosToMPS";
        /// <summary>
        /// The value spells Url in mixed case while the field spells URL. Any case-sensitive
        /// comparison has to use the value as written here.
        /// </summary>
        public static readonly string ConfKey_AGEWebServiceURL = "AGEWebServiceUrl";

        // Flavor Two: Old School Web Service 1.x  based AGE.
        public static readonly string ConfKey_AGEPromptPassword = "AGEPromptPassword";
        public static readonly string ConfKey_AGAuthenticationMethod = "AGAuthenticationMethod";

        //CCM425
        public static readonly string ConfKey_AllowCustomizeKeyPassthrough = "AllowCustomizeTransparentKeyPassthrough";
        public static readonly string ConfKey_AllowCustomizeLayout = "AllowCustomizeLayout";

        //CCM432      
        public static readonly string ConfKey_KioskMode = "KioskMode";

        //Obrotro.DataContracts.V3.RadiusConfigurationSettingsType
        public static readonly string ConfKey_RadiusServers                                = "RadiusServers";
        public static readonly string ConfKey_RadiusSecret                                 = "RadiusSecret";
        public static readonly string ConfKey_RadiusRequestTimeout                         = "RadiusRequestTimeout";
        /// <summary>
        /// The value "EnableRadiusServerLoadBalancing" is longer than the field name and adds
        /// Enable and Server.
        /// </summary>
        public static readonly string ConfKey_RadiusLoadBalancing                          = "EnableRadiusServerLoadBalancing";
        public static readonly string ConfKey_BypassFailedRadiusServerDuration             = "BypassFailedRadiusServerDuration";
        public static readonly string ConfKey_DuplicateLogLimit = "DuplicateLogLimit";//to reduce repeated log entries
        public static readonly string ConfKey_DuplicateLogInterval = "DuplicateLogInterval";//to reduce repeated log entries

        /// <summary>
        /// These five keys share the start "CSG_", and the underscore is part of each value.
        /// </summary>
        public static readonly string ConfKey_CSG_EnableSessionReliability = "CSG_EnableSessionReliability";
        public static readonly string ConfKey_CSG_Server                    = "CSG_Server";
        public static readonly string ConfKey_CSG_ServerPort                = "CSG_ServerPort";
        public static readonly string ConfKey_CSG_STA_URL                   = "CSG_STA_URL";
        public static readonly string ConfKey_CSG_UseTwoTickets             = "CSG_UseTwoTickets";

        // To support the Client Sent Farm List.
        public static readonly string ConfKey_MultiFarmAuthenticationMode = "MultiFarmAuthenticationMode";
        public static readonly string ConfKey_SuppressDuplicateResources  = "SuppressDuplicateResources";
        public static readonly string ConfKey_MultiLaunchTimeout          = "MultiLaunchTimeout";
        public static readonly string ConfKey_WebSessionTimeout           = "WebSessionTimeout";
        /// <summary>
        /// "RecoveryFarm" contains "Farm" but does not begin with it, so a start match on
        /// ConfKey_FarmPrefix does not catch it.
        /// </summary>
        public static readonly string ConfKey_RecoveryFarmPrefix = "RecoveryFarm";
        /// <summary>
        /// Has no trailing underscore. "Farm" plus "1" gives "Farm1". The value of Farm_Type,
        /// "FarmType", also begins with this text, so a start match alone does not separate the
        /// two.
        /// </summary>
        public static readonly string ConfKey_FarmPrefix = "Farm";
        /// <summary>
        /// This value sits after the other text rather than before it. For example, "Farm1"
        /// followed by "Groups" gives "Farm1Groups", with no separator.
        /// </summary>
        public static readonly string ConfKey_FarmGroupSuffix = "Groups";
        public static readonly string ConfKey_LogoffFederationService = "LogoffFederationService";

        /// <summary>
        /// "Name" is also the value of TabNameKey further down, so the two compare equal as
        /// strings.
        /// </summary>
        public static readonly string Farm_Name                 = "Name";
        public static readonly string Farm_XmlPort              = "XMLPort";
        public static readonly string Farm_SslRelayPort         = "SSLRelayPort";
        public static readonly string Farm_Transport            = "Transport";
        public static readonly string Farm_BypassDuration       = "BypassDuration";
        public static readonly string Farm_LoadBalance          = "LoadBalance";
        public static readonly string Farm_TTL                  = "TicketTimeToLive";
        /// <summary>
        /// The value "RADETicketTimeToLive" ends with "TicketTimeToLive", the value of Farm_TTL, so
        /// only a whole-string comparison separates them.
        /// </summary>
        public static readonly string Farm_RADE_TTL             = "RADETicketTimeToLive";
        /// <summary>
        /// This is an int, unlike the strings around it. Because it is static readonly and not
        /// const, it cannot be used as a case label or an attribute argument.
        /// </summary>
        public static readonly int    Farm_MaxNo                = 512;

        public static readonly string ConfKey_AutoLoginDefault = "AutoLoginDefault";
        public static readonly string ConfKey_AllowCustomizeAutoLogin = "AllowCustomizeAutoLogin";

        public static readonly string ConfKey_HideAccountLockedDisabledErrors = "HideAccountLockedDisabledErrors";
        public static readonly string ConfKey_AuthenticationPoint = "AuthenticationPoint";

        public static readonly string ConfKey_HeadingHomePage = "HeadingHomePage";
        public static readonly string ConfKey_DisplayBrandingImage = "DisplayBrandingImage";
        public static readonly string ConfKey_BrandingImage = "BrandingImage";
        public static readonly string ConfKey_HeaderFontColor = "HeaderFontColor";
        public static readonly string ConfKey_ShowSearch = "ShowSearch";
        public static readonly string ConfKey_AllowCustomizeShowSearch = "AllowCustomizeShowSearch";
        public static readonly string ConfKey_DefaultViewStyle = "DefaultViewStyle";
        public static readonly string ConfKey_DefaultCompactViewStyle = "DefaultCompactViewStyle";
        public static readonly string ConfKey_ViewStyles = "ViewStyles";
        public static readonly string ConfKey_CompactViewStyles = "CompactViewStyles";
        public static readonly string ConfKey_ShowHints = "ShowHints";
        public static readonly string ConfKey_AllowCustomizeShowHints = "AllowCustomizeShowHints";
        public static readonly string ConfKey_PersistFolderLocation = "PersistFolderLocation";
        public static readonly string ConfKey_AllowCustomizePersistFolderLocation = "AllowCustomizePersistFolderLocation";
        public static readonly string ConfKey_ShowRefresh = "ShowRefresh";
        /// <summary>
        /// This key and the six after it end in an underscore, like WelcomeMessage_ above. The
        /// three PreLoginMessage keys differ only after the shared "PreLoginMessage" start.
        /// </summary>
        public static readonly string ConfKey_LoginTitlePrefix = "LoginTitle_";
        public static readonly string ConfKey_LoginSysMessagePrefix = "LoginSysMessage_";
        public static readonly string ConfKey_AppSysMessagePrefix = "AppSysMessage_";
        public static readonly string ConfKey_AppWelcomeMessagePrefix = "AppWelcomeMessage_";
        public static readonly string ConfKey_PreLoginMessageTitlePrefix = "PreLoginMessageTitle_";
        public static readonly string ConfKey_PreLoginMessageTextPrefix = "PreLoginMessageText_";
        public static readonly string ConfKey_PreLoginMessageButtonPrefix = "PreLoginMessageButton_";

        /// <summary>
        /// Has no trailing underscore, unlike the message keys, so appended text joins directly.
        /// For example, "AppTab" followed by "1" gives "AppTab1".
        /// </summary>
        public static readonly string ConfKey_AppTabPrefix = "AppTab";
        public static readonly string ConfKey_SetNoLoadBiasFlag = "SetNoLoadBiasFlag";

        /// <summary>
        /// These four values are mixed case, and "AllResources" is the only one of them made of two
        /// words.
        /// </summary>
        public static readonly string Tab_AllResources = "AllResources";
        public static readonly string Tab_Applications = "Applications";
        public static readonly string Tab_Desktops = "Desktops";
        public static readonly string Tab_Content = "Content";

        #region .Net 4.4
        /// <summary>
        /// This has the same text as Farm_Name, so a stored "Name" compares equal to both.
        /// </summary>
        public static readonly string TabNameKey = "Name";
        /// <summary>
        /// Ends in an underscore, so appended text stays separated. For example, "Title_" followed
        /// by "en" gives "Title_en".
        /// </summary>
        public static readonly string TabTitleKey = "Title_";
        public static readonly string TabHomeFolder = "Home";
        /// <summary>
        /// This value and the next begin with a lower-case letter, unlike most values in the class,
        /// so a case-sensitive comparison must keep that. The two differ only in their first four
        /// letters.
        /// </summary>
        public static readonly string TabDisallowedResources = "hideResources";
        public static readonly string TabAllowedResources = "showResources";
        #endregion

        /// <summary>
        /// Another static readonly int, with the same limits on case labels and attribute arguments
        /// as Farm_MaxNo.
        /// </summary>
        public static readonly int Tabs_MaxNo = 8;

        //I27
        public static readonly string ConfKey_JavaFallbackMode = "JavaFallbackMode";
        public static readonly string ConfKey_UpgradeClientsAtLogin = "UpgradeClientsAtLogin";

        public static readonly string ConfKey_ShowDesktopViewer = "ShowDesktopViewer";

        /// <summary>
        /// The value "RADERequestValidation" lacks the word Advanced that appears in the field
        /// name.
        /// </summary>
        public static readonly string ConfKey_AdvancedRadeRequestValidation = "RADERequestValidation";
        //I28
        public static readonly string ConfKey_ApplianceMultiDesktop = "ApplianceMultiDesktop";
        public static readonly string ConfKey_ApplianceEmbeddedSmartCardSSO = "ApplianceEmbeddedSmartCardSSO";
        /// <summary>
        /// The value begins with the whole value of the key above, "ApplianceEmbeddedSmartCardSSO",
        /// so a start match on that key also catches this one.
        /// </summary>
        public static readonly string ConfKey_ApplianceEmbeddedSmartCardSSOPinTimeout = "ApplianceEmbeddedSmartCardSSOPinTimeout";

        /// <summary>
        /// "FarmType" begins with "Farm", the value of ConfKey_FarmPrefix, so any key test that
        /// checks only that start also matches this one.
        /// </summary>
        public static readonly string Farm_Type = "FarmType";
        /// <summary>
        /// The value joins the words without the underscores used in the field name.
        /// </summary>
        public static readonly string Legacy_Workspace_Control = "LegacyWorkspaceControl";
    }
}
