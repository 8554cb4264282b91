/*
 * Turns each reportable event of the delivery services into one call to Logger.LogMessage, with a
 * fixed short event id, the single shared category, a severity from MessageType, an optional
 * exception and a localized text. The text always comes from a localiser class picked by the area
 * that raises the event: EventLogLocaliser for configuration, XmlClientLocaliser for STA and
 * socket events, MPSSourceLocaliser for farm and launch events, and RadeLocaliser for the Rade XML
 * service. The class holds only constants and static methods, so it keeps no state and its methods
 * can be called in any order. Callers pass only the event data, and each method supplies its own
 * id, severity and message builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.radeimpl;
using config.config;

namespace Private.Logging
{
    /// <summary>
    /// The class is static and its attribute marks it as a holder of logging constants. Event ids
    /// are grouped in numeric blocks by the area that raises them, with each region's ids following
    /// the same leading digits.
    /// </summary>
    [LoggingConstantsClass]
    public static class WingPrivateLogger
    {
        /// <summary>
        /// Every method below logs under this one category, so events are told apart only by their
        /// event id. The attribute gives the category its display name.
        /// </summary>
        [LoggingCategory("Delivery Services WING Internal")] 
        private const short Category = 12346;

        /// <summary>
        /// Only the obsolete LogErrorMessage uses id 0, for error text that has no event of its
        /// own.
        /// </summary>
        private const short UncategorisedErrorEventId = 0;

        #region ConfReader

        /// <summary>
        /// Configuration-reading events take the 1001–1011 block. The ConfReader methods below use
        /// 1001 to 1005.
        /// </summary>
        private const short ConfParseError = 1001;
        private const short ConfLoadError = 1002;
        private const short PNAClientConfLoadError = 1003;
        private const short ConfReloaded = 1004;
        private const short ConfDuplicateEntry = 1005;
        private const short UnknownAuthPoint = 1006;
        private const short AnonymousAuthAndRoamingUserEnabled = 1007;
        private const short NDSUnsupported = 1008;
        private const short SSOUnsupported = 1009;
        private const short TwoFactorConfigError = 1010;
        private const short NoAuthenticationMethods = 1011;
        #endregion

        #region SignFilter

        /// <summary>
        /// Signing and IFS events take the 12xx block, from 1201 to 1206.
        /// </summary>
        private const short NoIFSForJSP = 1201;
        private const short NoIFSForLegacyClientSupport = 1202;
        private const short NoIFSForStreamingOnlySite = 1203;
        private const short NoIFSForNonNativeClient = 1204;
        private const short ICAFileSigningFailed = 1205;
        private const short ICAFileSigningSecurityAccessDenied = 1206;
        #endregion

        #region NFusePTS

        /// <summary>
        /// PTS has a single id in the 11xx block.
        /// </summary>
        private const short PTSConfigurationError = 1101;
        #endregion

        #region WfClient

        /// <summary>
        /// Client-detection ids start at 11001, well above the four-digit blocks used elsewhere but
        /// still inside the short range, which ends at 32767.
        /// </summary>
        private const short InvalidRedirectUrl = 11001;
        private const short NoClientToDetect = 11002;
        private const short UnsupportedOS = 11003;
        private const short NullUserAgent = 11004;
        #endregion

        #region Suppressions
        private const short LogSuppressionInformation = 1201;
        private const short LogSuppressionWarning = 1202;
        private const short NoEventLogIds = 1203;
        private const short InvalidEventLogId = 1204;
        #endregion
        #region pna
        /// <summary>
        /// The 13xx block covers web service SSL errors and failures to read group SIDs.
        /// </summary>
        private const short WebServiceSslError = 1301;
        private const short CannotGetGroupSIDs = 1302;
        #endregion

        #region RSA
        /// <summary>
        /// The 14xx block holds token authenticator DLL and password events, including bitness and
        /// version checks.
        /// </summary>
        private const short RSADLLProblem = 1401;
        private const short RSADLLVersionProblem = 1402;
        private const short SafewordDLLProblem = 1403;
        private const short RSASetPasswordFailed = 1404;
        private const short RSAGetPasswordFailed = 1405;
        private const short SafewordAuthenticatorError = 1406;
        private const short RSADLLIncorrectBitness = 1407;
        #endregion

        #region ClientVersionController
        /// <summary>
        /// The 15xx block holds client version detection, marker files and language pack version
        /// events.
        /// </summary>
        private const short FailedClientVersionDetect = 1501;
        private const short InvalidMarkerFile = 1502;
        private const short CannotAccessDirectory = 1503;
        private const short MissingLanguagePackVersion = 1504;
        private const short InvalidLanguagePackVersion = 1505;
        private const short DefaultLocaleFallback = 1506;
        #endregion

        #region RadiusAuthenticator
        /// <summary>
        /// RADIUS events use the 16xx block: a shared-secret read or empty secret, a general error,
        /// and a missing NAS identifier or IP address.
        /// </summary>
        private const short SecretReadError = 1601;
        private const short SecretEmpty = 1602;
        private const short RadiusAuthenticatorError = 1603;
        private const short NASIdentifierOrIPAddressRequired = 1604;
        #endregion

        #region NDSAuthenticator
        private const short NDSServerFailedContextSearch = 1701;
        private const short NDSAllServersFailed = 1702;
        #endregion

        #region AuthenticationServiceAccessInfoAndLogout
        /// <summary>
        /// The 18xx block covers the authentication service's access info, logout, bad URL,
        /// protocol transition and change-password events.
        /// </summary>
        private const short AuthSvcUnknownAccessInfoError = 1801;
        private const short AuthSvcUnknownLogoutError = 1802;
        private const short AuthSvcAccessInfoFailed = 1803;
        private const short AuthSvcLogoutFailed = 1804;
        private const short AuthSvcBadURL = 1805;
        private const short ProtocolTransitionFailed = 1806;
        private const short AGChangePasswordNotSupported = 1807;
        #endregion

        #region CdmServiceRequests
        private const short DisconnectInternalError = 1901;
        private const short ReconnectInternalError = 1902;
        #endregion

        #region CdmService 
        /// <summary>
        /// CPM service errors use 2001 and 2002, directly after the 19xx CDM request block.
        /// </summary>
        private const short CPMServiceUnknownError = 2001;
        private const short CPMServiceBadURL = 2002;
        #endregion

        #region RcoModuleProvider
        private const short JavaFatalError = 2101;
        private const short DotNetFatalError = 2102;
        private const short ErrorCreatingFileWatcher = 2103;
        private const short UnderscoreInDomainName = 2104;
        private const short ICOClientLaunchFailed = 2105;
        private const short RCOClientLaunchFailed = 2106;
        #endregion

        #region ClientDetectorAndLaunchSpecs
        
        private const short NoJavaClientOnServer = 2201;
        #endregion

        #region NSapi
        private const short DACIcaLaunchError = 2301;
        private const short DACObjectLaunchZoneError = 2302;
        private const short DACInvalidAuthConfig = 2303;
        private const short DACMoreThanOneDesktop = 2304;
        private const short DACInvalidEmbeddedAuthConfig = 2305;
        private const short DACInvalidMultiAuthConfig = 2306;
        #endregion

        #region ADFSAuthLibrary
        private const short ADFSUnauthenticatedUser = 2401;
        private const short UnauthenticatedUser = 2402;
        #endregion

        #region NFWire
        /// <summary>
        /// Wire-level exceptions take the 30xx block. The sequence goes from 3001 to 3031 and skips
        /// 3007.
        /// </summary>
        private const short WireException_ServerReadError = 3001;
        private const short WireException_ServerWriteError = 3002;
        private const short WireException_ConnectionRefused = 3003;
        private const short WireException_UnknownHost = 3004;
        private const short WireException_BadHTTPSyntax = 3005;
        private const short WireException_BadCharlotteSyntax = 3006;
        private const short WireException_PrematurePacketEnd = 3008;
        private const short WireException_HttpErrorPacket = 3009;
        private const short WireException_CharlotteErrorNoServerAvailable = 3010;
        private const short WireException_CharlotteErrorOther = 3011;
        private const short WireException_CharlotteErrorVersionMismatch = 3012;
        private const short WireException_CharlotteErrorBadRequest = 3013;
        private const short WireException_CharlotteErrorParserError = 3014;
        private const short WireException_CharlotteErrorServiceUnavailable = 3015;
        /// <summary>
        /// Ids 3016 to 3022 each stand for one HTTP status code named in the constant, while 3009
        /// covers an HTTP error packet in general.
        /// </summary>
        private const short WireException_HttpErrorPacket404 = 3016;
        private const short WireException_HttpErrorPacket405 = 3017;
        private const short WireException_HttpErrorPacket406 = 3018;
        private const short WireException_HttpErrorPacket411 = 3019;
        private const short WireException_HttpErrorPacket409 = 3020;
        private const short WireException_HttpErrorPacket413 = 3021;
        private const short WireException_HttpErrorPacket503 = 3022;
        private const short WireException_XmlParserErrorGeneric = 3023;
        private const short WireException_XmlParserErrorBadXml = 3024;
        private const short WireException_ServerReadErrorSsl = 3025;
        private const short WireException_ConnectionFailedSsl = 3026;
        private const short WireException_NFuseServerLowerVersion = 3027;
        private const short WireException_UnknownRelayServer = 3028;
        private const short WireException_SslErrorGeneralError = 3029;
        private const short WireException_SocksErrorGeneralError = 3030;
        private const short WireException_CapabilityNotSupported = 3031;
        #endregion

        #region NFtran
        /// <summary>
        /// Transaction status exceptions use the 31xx block, from 3101 to 3120.
        /// </summary>
        private const short TransactionStatusException_ChangePasswordConsistencyCheck = 3101;
        private const short TransactionStatusException_CharlotteErrorUnspecified = 3102;
        private const short TransactionStatusException_CharlotteErrorNoAlternateAddress = 3103;
        private const short TransactionStatusException_CharlotteAppHostUnreachable = 3104;
        private const short TransactionStatusException_WorkspaceControlNotTrusted = 3105;
        private const short TransactionStatusException_NotLicensed = 3106;
        private const short TransactionStatusException_CharlotteMFServerOverloaded = 3107;
        private const short TransactionStatusException_TicketingDisabled = 3108;
        private const short TransactionStatusException_NotRegistered = 3109;
        private const short TransactionStatusException_IMAError = 3110;
        private const short TransactionStatusException_UnsupportedAddressType = 3111;
        private const short TransactionStatusException_NoAvailableWorkstation = 3112;
        private const short TransactionStatusException_ConnectionRefused = 3113;
        private const short TransactionStatusException_SidEnumerationDenied = 3114;
        private const short TransactionStatusException_SidEnumerationFailed = 3115;
        private const short TransactionStatusException_WorkstationInMaintenance = 3116;
        private const short TransactionStatusException_OperationNotSupported = 3117;
        private const short TransactionStatusException_ServerTimedOut = 3118;
        private const short TransactionStatusException_WorkstationInMaintenancePowerOff = 3119;
        private const short TransactionStatusException_UserNotFound = 3120;
        #endregion

        #region ObrotroXmlServiceDiscovery
        /// <summary>
        /// STA client events use 3201 to 3205. The NFClient methods below log invalid addresses
        /// under 3201 and bad tickets under 3203.
        /// </summary>
        private const short STAClientImpl_InvalidSTAAddress = 3201;
        private const short STAClientImpl_V4TicketsNotSupported = 3202;
        private const short STAClientImpl_BadTicket = 3203;
        private const short STAClientImpl_STAFailed = 3204;
        private const short STAClientImpl_AllSTAsFailed = 3205;
        #endregion

        #region CtxTransactionTransport
        private const short CtxTransactionTransport_UnexpectedClosedConnection = 3301;
        #endregion

        #region ObrotroHttp
        private const short ObrotroHttpStream_PooledSocketDestroyed = 3401;
        #endregion

        #region MPSFarmFacade
        /// <summary>
        /// Farm facade XML service events use 4001 to 4009. The LaunchingService, MPSFarmFacade and
        /// MPSAddressInfoService methods below draw on 4003 to 4009.
        /// </summary>
        private const short MPSFarmFacade_XMLService_Log_XmlServiceFailed = 4001;
        private const short MPSFarmFacade_XMLService_Log_XmlServiceTried = 4002;
        private const short MPSFarmFacade_XMLService_Log_AllXMLServicesFailed = 4003;
        private const short MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed = 4004;
        private const short MPSFarmFacade_XMLService_Log_PartialEnumeration = 4005;
        private const short MPSFarmFacade_XMLService_Log_LogInLicenseError = 4006;
        private const short MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed = 4007;
        private const short MPSFarmFacade_XMLService_Log_LaunchNotLicensed = 4008;
        private const short MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo = 4009;
        #endregion
        #region MPSSource
        private const short MPSSource_AppData_SessionWithNoApp = 4101;
        #endregion
        #region MPSLaunch
        /// <summary>
        /// Launch events use 4201 to 4203. LogTicketingNotSupported, LogDisabledAppLaunchAttempt
        /// and LogLaunchReferencesNotSupported map to 4201, 4202 and 4203.
        /// </summary>
        private const short MPSLaunch_Launch_TicketingNotSupported = 4201;
        private const short MPSLaunch_Launch_LaunchedDisabledApp = 4202;
        private const short MPSLaunch_Launch_LaunchReferencesNotSupported = 4203;
        #endregion
        #region MPSFacades
        /// <summary>
        /// Address lookup results from the farm facades use 4302 to 4304, and the
        /// MPSAddressInfoServiceImpl methods at the end of the class log under them.
        /// </summary>
        private const short MPSFarmFacade_Config_Log_InvalidFarmConfig = 4301;
        private const short MPSFarmFacade_MoreThanOneServerAddressReturned = 4302;
        private const short MPSFarmFacade_UnsupportedAddressReturned = 4303;
        private const short MPSFarmFacade_NoServerAddressReturned = 4304;
        #endregion
        #region PNAgentBuilder
        private const short PNAgentBuilder_Config_Log_NoFarms = 5001;
        private const short PNAgentBuilder_Config_Log_ConfigParseError = 5002;
        private const short PNAgentBuilder_Config_Log_SystemError = 5003;

        #endregion

        #region RadeServiceImpl
        /// <summary>
        /// The Rade service blocks mirror the farm facade ones: 6003 matches 4003 for the case
        /// where all XML services failed.
        /// </summary>
        private const short RadeService_XMLService_Log_XmlServiceFailed = 6001;
        private const short RadeService_XMLService_Log_XmlServiceTried = 6002;
        private const short RadeService_XMLService_Log_AllXMLServicesFailed = 6003;
        private const short RadeService_Config_Log_InvalidFarmConfig = 6004;
        private const short RadeBuilder_Config_Log_NoFarms = 6005;
        private const short RadeService_Config_Log_NoValidationRulesFile = 6006;
        private const short RadeService_Config_Log_InvalidValidationRule = 6007;
        #endregion

        #region WebRadeBuilder
        private const short WebPNBuilder_Config_Log_NoFarms = 7001;
        private const short WebPNBuilder_Config_Log_ConfigParseError = 7002;
        private const short WebPNBuilder_Config_Log_SystemError = 7003;
        #endregion

        #region NFTran
        /// <summary>
        /// XML protocol errors use the 80xx block. Ids 8001 to 8003 come from NFTran, and the PNA
        /// service continues the same block at 8004.
        /// </summary>
        private const short EnumerateXMLProtocolError = 8001;
        private const short LaunchXMLProtocolError = 8002;
        private const short ReconnectXMLProtocolError = 8003;
        #endregion

        #region PNAServiceImpl
        private const short NonexistentPNAConfigRequested = 8004;
        private const short PNALaunchError = 8005;
        private const short DesktopControlXMLProtocolError = 8006;
        #endregion

        /// <summary>
        /// Marked obsolete, so calling code gets a compiler warning. The caller's text goes out as
        /// is, with no localisation, at error severity.
        /// </summary>
        [System.Obsolete]
		public static void LogErrorMessage(string message)
		{
			// A null exception argument means the entry carries only the message text.
			Logger.LogMessage(UncategorisedErrorEventId, Category, MessageType.ERROR, null, message);
		}

		#region ConfReader

		/// <summary>
		/// Information severity with no exception. The message builder takes no arguments, so every
		/// reload produces the same text.
		/// </summary>
		public static void LogConfigurationReloaded()
		{
			Logger.LogMessage(ConfReloaded, Category, MessageType.INFORMATION, null,
				EventLogLocaliser.GetConfigurationReloadedMessage()
			);

		}

		/// <summary>
		/// The exception is used twice: its Message is placed in the localized text, and the
		/// exception itself is passed for the logger's own use. Reading ex.Message throws
		/// NullReferenceException when ex is null, before anything is logged.
		/// </summary>
		public static void LogConfigurationParseError(Exception ex)
		{
			Logger.LogMessage(ConfParseError, Category, MessageType.ERROR, ex,
				EventLogLocaliser.GetConfigurationParseErrorMessage(ex.Message)
			);
		}

		/// <summary>
		/// Unlike the parse error, the text here does not include ex.Message. Details of the
		/// failure reach the log only through the exception argument.
		/// </summary>
		public static void LogConfigurationLoadError(Exception ex)
		{
			Logger.LogMessage(ConfLoadError, Category, MessageType.ERROR, ex,
				EventLogLocaliser.GetConfigurationLoadErrorMessage()
			);
		}

		/// <summary>
		/// ToArray copies the keys into a new array before formatting; for example, a set holding
		/// "a" and "b" becomes a two-element array. A null collection makes ToArray throw
		/// ArgumentNullException. Duplicates are logged as a warning rather than an error.
		/// </summary>
		public static void LogConfigurationDuplicateKeys(ICollection<String> duplicateKeys)
		{
			Logger.LogMessage(ConfDuplicateEntry, Category, MessageType.WARNING, null,
				 EventLogLocaliser.GetConfigrationDuplicateKeysError(duplicateKeys.ToArray())
				);
		}
		/// <summary>
		/// Shares its message text with LogConfigurationLoadError. The two differ only in event id,
		/// 1003 here against 1002, which is what separates a PNA client configuration failure from
		/// a general load failure in the log.
		/// </summary>
		public static void LogConfigurationPnaLoadError(Exception ex)
		{
			Logger.LogMessage(PNAClientConfLoadError, Category, MessageType.ERROR, ex,
			EventLogLocaliser.GetConfigurationLoadErrorMessage()
				);
		}

		#endregion ConfReader

		#region WfClientWcfServiceImpl

		#endregion WfClientWcfServiceImpl

		#region NFWire

		/// <summary>
		/// Information severity, with the text taken from XmlClientLocaliser.
		/// </summary>
		public static void LogUnexpectedClosedConnection()
		{
			Logger.LogMessage(PNAClientConfLoadError, Category, MessageType.INFORMATION, null,
				XmlClientLocaliser.GetUnexpectedClosedConnectionMessage()
			);
		}

		#endregion NFWire

		#region NFClient

		/// <summary>
		/// Error severity. The message takes no parameters, so it does not name which STAs were
		/// tried.
		/// </summary>
		public static void LogSTAClientImplAllStasFailed()
		{
			Logger.LogMessage(PNAClientConfLoadError, Category, MessageType.ERROR, null,
				XmlClientLocaliser.GetAllStasFailedMessage()
			);
		}

		/// <summary>
		/// The text is nested: the generic STA-failed message is built first and then embedded,
		/// together with the URL, in the invalid-address message.
		/// </summary>
		public static void LogStaClientInvalidStaAddress(string staUrl)
		{
			var eventText = XmlClientLocaliser.GetInvalidStaAddressMessage(staUrl, XmlClientLocaliser.GetStaFailedMessage());
			Logger.LogMessage(STAClientImpl_InvalidSTAAddress, Category, MessageType.ERROR, null, eventText);
		}

		/// <summary>
		/// Information severity with only the STA URL.
		/// </summary>
		public static void LogStaClientImplStaV4TicketsNotSupported(string staUrl)
		{
			Logger.LogMessage(STAClientImpl_InvalidSTAAddress, Category, MessageType.INFORMATION, null,
				XmlClientLocaliser.GetStaV4TicketsNotSupportedMessage(staUrl)
			);
		}

		/// <summary>
		/// Follows the same nesting as LogStaClientInvalidStaAddress. The localiser receives, in
		/// this order, the URL, the failed text, the ticket type and the transaction's ticket type,
		/// then the authority type and the transaction's authority type, so changing the order
		/// changes which value lands in each part of the message.
		/// </summary>
		public static void LogStaClientImplBadTicket(string requestUrl, string ticketType, string transactionTicketType, string authorityType, string transactionAuthorityType)
		{
			var eventText = XmlClientLocaliser.GetStaBadTicketMessage(requestUrl, XmlClientLocaliser.GetStaFailedMessage(), ticketType, transactionTicketType, authorityType, transactionAuthorityType);
			Logger.LogMessage(STAClientImpl_BadTicket, Category, MessageType.ERROR, null, eventText);
		}

		#endregion NFClient

		#region MPSFarmFacade

		/// <summary>
		/// Error severity; the farm name is the only detail in the text.
		/// </summary>
		public static void LogTicketingNotSupported(string farmName)
		{
			Logger.LogMessage(MPSLaunch_Launch_TicketingNotSupported, Category, MessageType.ERROR, null,
	            MPSSourceLocaliser.GetTicketingNotSupportedMessage(farmName)
				);
		}

		public static void LogLaunchReferencesNotSupported(string farmName)
		{
			Logger.LogMessage(MPSLaunch_Launch_LaunchReferencesNotSupported, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetLaunchReferencesNotSupportedMessage(farmName)
				);
		}

		/// <summary>
		/// The app name is typed as object and passed to the localiser unchanged. It is logged as a
		/// warning, not an error.
		/// </summary>
		public static void LogDisabledAppLaunchAttempt(object appName)
		{
			Logger.LogMessage(MPSLaunch_Launch_LaunchedDisabledApp, Category, MessageType.WARNING, null,
				MPSSourceLocaliser.GetDisabledAppMessage(appName)
				);
		}

		/// <summary>
		/// Both counts go to the localiser as numbers, for example 3 and 50 when three of fifty
		/// entries could not be read. How they appear in the text is decided there.
		/// </summary>
		public static void LogPartialEnumeration(int corruptCount, int count)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_PartialEnumeration, Category, MessageType.WARNING, null,
				MPSSourceLocaliser.GetPartialEnumerationMessage(corruptCount, count)
				);
		}

		/// <summary>
		/// Warning severity; the user name, app name and session description all go into the
		/// message.
		/// </summary>
		public static void LogSessionWithNoAppMessage(string userName, string appName, string sessionDescription)
		{
			var eventText = MPSSourceLocaliser.GetSessionWithNoAppMessage(userName, appName, sessionDescription);

			Logger.LogMessage(MPSSource_AppData_SessionWithNoApp, Category, MessageType.WARNING, null, eventText);
		}

		#endregion MPSFarmFacade

		#region ObrotroHttp

		/// <summary>
		/// Information severity with a fixed message that has no parameters.
		/// </summary>
		public static void LogPooledSocketDestroyed()
		{
			Logger.LogMessage(MPSLaunch_Launch_LaunchedDisabledApp, Category, MessageType.INFORMATION, null, XmlClientLocaliser.GetPooledSocketDestroyedMessage());
		}

		#endregion ObrotroHttp

		#region LaunchingService

		/// <summary>
		/// Error severity; the friendly name, request URL and request class all go into the
		/// message.
		/// </summary>
		public static void LogLaunchingNotLicensed(String friendlyName, String requestUrl, String requestClass)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_LaunchNotLicensed, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetLaunchNotLicensed(friendlyName, requestUrl, requestClass)
			);
		}

		/// <summary>
		/// The whole exception, not just its Message, is passed both to the message builder and to
		/// the logger.
		/// </summary>
		public static void LogConversionFailed(Exception ex)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed, Category, MessageType.ERROR, ex,
				MPSSourceLocaliser.GetConversionFailedMessage(ex)
			);
		}

		/// <summary>
		/// Has the same shape as LogRadeAllXmlServicesFailed but uses MPSSourceLocaliser and id
		/// 4003.
		/// </summary>
		public static void LogAllXmlServicesFailed(string farmName)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_AllXMLServicesFailed, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmName)
			);
		}

		/// <summary>
		/// Error severity; the user name is the only detail in the text.
		/// </summary>
		public static void LogLicenseFailedAtLogin(string userName)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_LogInLicenseError, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetLoginLicenseFailed(userName)
			);
		}
		
		public static void LogWorkspaceControlNotLicensed(string requestClass, string getRequestUrl)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetWorkspaceControlNotLicensedMessage(requestClass, requestClass)
			);
		}
		
		
		#endregion LaunchingService

		#region MPSAddressInfoService

		/// <summary>
		/// Error severity; the address and the account list, already joined into one string by the
		/// caller, go into the message.
		/// </summary>
		public static void LogFailedToRetrieveAccountInfo(string serviceAddress, string accountsListStr)
		{
			Logger.LogMessage(MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetFailedRetrievingAccountInfoMessage(serviceAddress, accountsListStr)
			);
		}

		
		#endregion MPSAddressInfoService

		#region ObrotroXmlQueryClient

		/// <summary>
		/// The Rade counterpart of LogAllXmlServicesFailed, using RadeLocaliser and id 6003.
		/// </summary>
		public static void LogRadeAllXmlServicesFailed(string farmName)
		{
			Logger.LogMessage(RadeService_XMLService_Log_AllXMLServicesFailed, Category, MessageType.ERROR, null,
				RadeLocaliser.GetAllXmlServicesFailedMessage(farmName)
				);
		}

		#endregion ObrotroXmlQueryClient

		#region MPSFarmFacadeImpl
		#region MPSAddressInfoServiceImpl
		/// <summary>
		/// A lookup that returns more than one address is logged as a warning, and so is one that
		/// returns unsupported addresses. A lookup that returns none is logged as an error.
		/// </summary>
		public static void LogMoreThanOneServerAddressReturned(string serverAddress)
		{
			Logger.LogMessage(MPSFarmFacade_MoreThanOneServerAddressReturned, Category, MessageType.WARNING, null,
				MPSSourceLocaliser.GetMoreThanOneServerAddressReturnedMessage(serverAddress)
				);
		}

		/// <summary>
		/// The unsupported addresses arrive already joined into one string by the caller.
		/// </summary>
		public static void LogUnsupportedAddressesReturned(string serverAddress, string unsupportedAddressesStr)
		{
			Logger.LogMessage(MPSFarmFacade_UnsupportedAddressReturned, Category, MessageType.WARNING, null,
				MPSSourceLocaliser.GetUnsupportedAddressesReturnedMessage(serverAddress, unsupportedAddressesStr)
				);
		}


		/// <summary>
		/// Error severity, with the address that was queried as the only detail.
		/// </summary>
		public static void LogNoServerAddressReturned(string serverAddress)
		{
			Logger.LogMessage(MPSFarmFacade_NoServerAddressReturned, Category, MessageType.ERROR, null,
				MPSSourceLocaliser.GetNoServerAddressReturnedMessage(serverAddress)
				);
		}


		#endregion MPSAddressInfoService
		#endregion MPSFarmFacadeImpl
	}
}
