/*
 * Holds the event ids for WING delivery events and the helpers that write configuration events to
 * the shared logger. Each public method pairs one event id with a severity, an optional exception
 * and a message. It passes them, together with the single category 12345, to Logger.LogMessage.
 * Apart from LogErrorMessage, every message text comes from EventLogLocaliser. The class keeps no
 * state, so the helpers can be called in any order.
 */
using System;
using System.Collections.Generic;

using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

using config.config;

namespace PublicAPI.Logging{
	[LoggingConstantsClass]
	public static class WingPublicLogger
	{
		/// <summary>
		/// Every helper below passes this one category, so all events written here share it; the
		/// attribute pairs the number with the text "Delivery Services WING".
		/// </summary>
		[LoggingCategory("Delivery Services WING")]
		private const short Category = 12345;

		/// <summary>
		/// Event id 0 is used only by the obsolete free-text helper, whose message is not tied to a
		/// specific event.
		/// </summary>
		const short UncategorisedErrorEventId = 0;

		/// <summary>
		/// Of the 1001–1011 block, the helpers below emit 1001, 1002, 1003, 1004 and 1005; the
		/// remaining ids are only declared here.
		/// </summary>
		private const short ConfParseError = 1001;
		private const short ConfLoadError = 1002;
		/// <summary>
		/// 1003 is emitted by LogConfigurationPnaLoadError with the same text as the general load
		/// error, so the id is what tells the two apart.
		/// </summary>
		private const short PNAClientConfLoadError = 1003;
		/// <summary>
		/// 1004 is the only id in this class that is logged with SUCCESS severity.
		/// </summary>
		private const short ConfReloaded = 1004;
		private const short ConfDuplicateEntry = 1005;
		private const short UnknownAuthPoint = 1006;
		private const short AnonymousAuthAndRoamingUserEnabled = 1007;
		private const short NDSUnsupported = 1008;
		private const short SSOUnsupported = 1009;
		private const short TwoFactorConfigError = 1010;
		private const short NoAuthenticationMethods = 1011;
		/// <summary>
		/// Ids jump to 1201 here and back to 1101 a few lines below, so values are grouped by name
		/// prefix rather than kept in ascending order; search the whole list before adding a value.
		/// </summary>
		private const short NoIFSForJSP = 1201;
		private const short NoIFSForLegacyClientSupport = 1202;
		private const short NoIFSForStreamingOnlySite = 1203;
		private const short NoIFSForNonNativeClient = 1204;
		private const short ICAFileSigningFailed = 1205;
		private const short ICAFileSigningSecurityAccessDenied = 1206;
		private const short PTSConfigurationError = 1101;
		/// <summary>
		/// The 11001–11004 block holds the only five-digit values; a short constant must fit in
		/// 32767, so an id of 40000 would not compile.
		/// </summary>
		private const short InvalidRedirectUrl = 11001;
		private const short NoClientToDetect = 11002;
		private const short UnsupportedOS = 11003;
		private const short NullUserAgent = 11004;
		private const short LogSuppressionInformation = 1201;
		private const short LogSuppressionWarning = 1202;
		private const short NoEventLogIds = 1203;
		private const short InvalidEventLogId = 1204;
		private const short WebServiceSslError = 1301;
		private const short CannotGetGroupSIDs = 1302;
		private const short RSADLLProblem = 1401;
		private const short RSADLLVersionProblem = 1402;
		private const short SafewordDLLProblem = 1403;
		private const short RSASetPasswordFailed = 1404;
		private const short RSAGetPasswordFailed = 1405;
		private const short SafewordAuthenticatorError = 1406;
		private const short RSADLLIncorrectBitness = 1407;
		private const short FailedClientVersionDetect = 1501;
		private const short InvalidMarkerFile = 1502;
		private const short CannotAccessDirectory = 1503;
		private const short MissingLanguagePackVersion = 1504;
		private const short InvalidLanguagePackVersion = 1505;
		private const short DefaultLocaleFallback = 1506;
		private const short SecretReadError = 1601;
		private const short SecretEmpty = 1602;
		private const short RadiusAuthenticatorError = 1603;
		private const short NASIdentifierOrIPAddressRequired = 1604;
		private const short NDSServerFailedContextSearch = 1701;
		private const short NDSAllServersFailed = 1702;
		private const short AuthSvcUnknownAccessInfoError = 1801;
		private const short AuthSvcUnknownLogoutError = 1802;
		private const short AuthSvcAccessInfoFailed = 1803;
		private const short AuthSvcLogoutFailed = 1804;
		private const short AuthSvcBadURL = 1805;
		private const short ProtocolTransitionFailed = 1806;
		private const short AGChangePasswordNotSupported = 1807;
		private const short DisconnectInternalError = 1901;
		private const short ReconnectInternalError = 1902;
		private const short CPMServiceUnknownError = 2001;
		private const short CPMServiceBadURL = 2002;
		private const short JavaFatalError = 2101;
		private const short DotNetFatalError = 2102;
		private const short ErrorCreatingFileWatcher = 2103;
		private const short UnderscoreInDomainName = 2104;
		private const short ICOClientLaunchFailed = 2105;
		private const short RCOClientLaunchFailed = 2106;
		private const short NoJavaClientOnServer = 2201;
		private const short DACIcaLaunchError = 2301;
		private const short DACObjectLaunchZoneError = 2302;
		private const short DACInvalidAuthConfig = 2303;
		private const short DACMoreThanOneDesktop = 2304;
		private const short DACInvalidEmbeddedAuthConfig = 2305;
		private const short DACInvalidMultiAuthConfig = 2306;
		private const short ADFSUnauthenticatedUser = 2401;
		private const short UnauthenticatedUser = 2402;
		/// <summary>
		/// The 3000s hold transport and transaction ids: 3001–3031 under the WireException prefix,
		/// 3101–3120 under TransactionStatusException, then 3201–3205, 3301 and 3401 for narrower
		/// prefixes.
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
		private const short STAClientImpl_InvalidSTAAddress = 3201;
		private const short STAClientImpl_V4TicketsNotSupported = 3202;
		private const short STAClientImpl_BadTicket = 3203;
		private const short STAClientImpl_STAFailed = 3204;
		private const short STAClientImpl_AllSTAsFailed = 3205;
		private const short CtxTransactionTransport_UnexpectedClosedConnection = 3301;
		private const short ObrotroHttpStream_PooledSocketDestroyed = 3401;
		/// <summary>
		/// The 4000s split into hundred-blocks by name prefix (4001–4009, 4101, 4201–4203, 4301),
		/// while the 5000s, 6000s and 7000s each keep one run of sequential ids.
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
		private const short MPSSource_AppData_SessionWithNoApp = 4101;
		private const short MPSLaunch_Launch_TicketingNotSupported = 4201;
		private const short MPSLaunch_Launch_LaunchedDisabledApp = 4202;
		private const short MPSLaunch_Launch_LaunchReferencesNotSupported = 4203;
		private const short MPSFarmFacade_Config_Log_InvalidFarmConfig = 4301;
		private const short PNAgentBuilder_Config_Log_NoFarms = 5001;
		private const short PNAgentBuilder_Config_Log_ConfigParseError = 5002;
		private const short PNAgentBuilder_Config_Log_SystemError = 5003;
		private const short RadeService_XMLService_Log_XmlServiceFailed = 6001;
		private const short RadeService_XMLService_Log_XmlServiceTried = 6002;
		private const short RadeService_XMLService_Log_AllXMLServicesFailed = 6003;
		private const short RadeService_Config_Log_InvalidFarmConfig = 6004;
		private const short RadeBuilder_Config_Log_NoFarms = 6005;
		private const short RadeService_Config_Log_NoValidationRulesFile = 6006;
		private const short RadeService_Config_Log_InvalidValidationRule = 6007;
		private const short WebPNBuilder_Config_Log_NoFarms = 7001;
		private const short WebPNBuilder_Config_Log_ConfigParseError = 7002;
		private const short WebPNBuilder_Config_Log_SystemError = 7003;
		/// <summary>
		/// 8001–8006 is the last thousands block; every value in the class, including 11001–11004,
		/// stays within short's range.
		/// </summary>
		private const short EnumerateXMLProtocolError = 8001;
		private const short LaunchXMLProtocolError = 8002;
		private const short ReconnectXMLProtocolError = 8003;
		private const short NonexistentPNAConfigRequested = 8004;
		private const short PNALaunchError = 8005;
		private const short DesktopControlXMLProtocolError = 8006;

		/// <summary>
		/// Use for error generated during access configuration processing.
		/// </summary>
		/// <param name="message">Message to be logged.</param>
		[Obsolete]
		public static void LogErrorMessage(String message)
		{
			// The raw message is logged unlocalised under event 0 at ERROR severity, with null in
			// the exception slot. The [Obsolete] attribute makes the compiler warn at every call
			// site.
			Logger.LogMessage(UncategorisedErrorEventId, Category, MessageType.ERROR, null, message);
		}

		/// <summary>
		/// Use to indicate that the configuration has been successfully reloaded from
		/// disk.
		/// </summary>
		public static void LogConfigurationReloaded()
		{
			// Logged at SUCCESS severity under event 1004, with no exception, and the text comes
			// entirely from the localiser.
			Logger.LogMessage(ConfReloaded, Category, MessageType.SUCCESS, null, EventLogLocaliser.GetConfigurationReloadedMessage());
		}

		/// <summary>
		/// Use to indicate that a parse error has occurred.
		/// </summary>
		/// <param name="ex">The exception thrown in the process of parsing the Configuration.</param>
		public static void LogConfigurationParseError(Exception ex)
		{
			// This is the only helper that reads ex.Message, which is folded into the localised
			// text, so a null ex throws NullReferenceException before anything is logged. The
			// exception object is also passed to the logger.
			Logger.LogMessage(ConfParseError, Category, MessageType.ERROR, ex, EventLogLocaliser.GetConfigurationParseErrorMessage(ex.Message));
		}

		/// <summary>
		/// Use to indicate a non-parse error has occurred.
		/// </summary>
		/// <param name="ex">The exception thrown in the process of loading the Configuration.</param>
		public static void LogConfigurationLoadError(Exception ex)
		{
			// Uses a fixed localised text that leaves out the exception's message, unlike the
			// parse-error helper, but the exception itself is still handed to the logger under id
			// 1002.
			Logger.LogMessage(ConfLoadError, Category, MessageType.ERROR, ex, EventLogLocaliser.GetConfigurationLoadErrorMessage());
		}

		/// <summary>
		/// Use to indicate that duplicated settings have been detected in the Configuration.
		/// </summary>
		/// <param name="duplicateKeys">The keys of the duplicated settings.</param>
		public static void LogConfigurationDuplicateKeys(ICollection<String> duplicateKeys)
		{
			// Logged at WARNING rather than ERROR severity. Enumerable.ToArray copies the
			// collection into a string array for the localiser; for example, {"A", "B"} becomes a
			// two-element array. A null collection makes ToArray throw ArgumentNullException.
			Logger.LogMessage(ConfDuplicateEntry, Category, MessageType.WARNING, null, EventLogLocaliser.GetConfigrationDuplicateKeysError(System.Linq.Enumerable.ToArray(duplicateKeys)));
		}

		/// <summary>
		/// Use to indicate that an error has occurred while loading the PNA Client configuration file.
		/// </summary>
		/// <param name="ex">The exception thrown in the process of loading the PNA Client configuration file.</param>
		public static void LogConfigurationPnaLoadError(Exception ex)
		{
			// Shares LogConfigurationLoadError's localised text, so readers of the log tell the
			// two apart only by event id, 1003 here versus 1002 there.
			Logger.LogMessage(PNAClientConfLoadError, Category, MessageType.ERROR, ex, EventLogLocaliser.GetConfigurationLoadErrorMessage());
		}
	}
}
