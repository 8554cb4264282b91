/*
 * Turns each event of the desktop appliance site into one log entry with a fixed event id, the
 * shared category id and a severity, and passes the exception when there is one. Every method
 * reads its message from the resource strings. Where the text takes them, it fills in a user name,
 * a count or the exception's message, then hands everything to a CommonLogger built once around
 * the trace source given to the constructor. The start message is informational. Configuration,
 * unhandled-exception and discovery problems are critical. List, launch, power-off and
 * authentication problems are errors. Client-reported problems, multiple desktops and logoff
 * failures are warnings.
 */
using System;
using System.Diagnostics;
using System.Net;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServicesClients.Authentication.Exceptions;
using Obrotro.DesktopAppliance.Properties;
using Obrotro.Web.DeliveryServicesProxy.Logging;

namespace Obrotro.DesktopAppliance.Logging
{
    /// <summary>
    /// The desktop appliance site's log messages, written through the trace source it is given.
    /// </summary>
    [LoggingConstantsClass]
    public class DesktopApplianceLogger
    {
        /// <summary>
        /// Created in the constructor and never replaced; every entry written by this class goes
        /// through it.
        /// </summary>
        private readonly CommonLogger _logger;

        /// <summary>
        /// The category id passed with every entry written here.
        /// </summary>
        [LoggingCategory("Desktop Appliance")]
        public static readonly short DesktopApplianceCategoryId = 3100;

        /// <summary>
        /// Event ids run from 1 to 22, each used by exactly one method. A new message needs an id
        /// that is not yet taken.
        /// </summary>
        public static readonly short ApplicationStartInfoId = 1;
        public static readonly short ConfigurationLoadFailureId = 2;
        public static readonly short UnhandledExceptionId = 3;
        public static readonly short RunDiscoveryFailureId = 4;
        public static readonly short MissingDiscoveryServiceUrlId = 5;
        public static readonly short DiscoveryServiceFailureId = 6;
        public static readonly short MissingEndpointsServiceUrlId = 7;
        public static readonly short EndpointsServiceFailureId = 8;
        public static readonly short ListFailureId = 9;
        public static readonly short MultipleDesktopsFoundId = 10;
        public static readonly short LaunchFailureId = 11;
        public static readonly short PowerOffFailureId = 12;
        public static readonly short ClientIndicatedIcaLaunchErrorId = 13;
        public static readonly short ClientIndicatedLaunchZoneErrorId = 14;
        public static readonly short LogoffFailureId = 15;
        public static readonly short InvalidPrimaryTokenId = 16;
        public static readonly short NetworkFailureDuringAuthenticationId = 17;
        public static readonly short ExplicitProtocolNotAvailableId = 18;
        public static readonly short FederatedProtocolNotAvailableId = 19;
        public static readonly short NullChallengeDuringProtocolEnumerationId = 20;
        public static readonly short UnexpectedResponseDuringAuthenticationId = 21;
        public static readonly short GeneralFailureDuringAuthenticationId = 22;

        public DesktopApplianceLogger(TraceSource traceSource)
        {
            _logger = new CommonLogger(traceSource);
        }

        public void LogApplicationStartInfo()
        {
            var message = Resources.ApplicationStartInfoMessage;
            // The only informational entry here, and it carries no exception.
            _logger.LogMessage(ApplicationStartInfoId, DesktopApplianceCategoryId, MessageType.Informational, null, message);
        }

        public void LogConfigurationLoadFailure(Exception ex)
        {
            var message = Resources.ConfigurationLoadFailureMessage;
            // Critical, with a fixed message that takes no arguments; the exception travels
            // separately as the entry's exception.
            _logger.LogMessage(ConfigurationLoadFailureId, DesktopApplianceCategoryId, MessageType.Critical, ex, message);
        }

        public void LogUnhandledException(Exception ex)
        {
            var message = Resources.UnhandledExceptionMessage;
            _logger.LogMessage(UnhandledExceptionId, DesktopApplianceCategoryId, MessageType.Critical, ex, message);
        }

        public void LogRunDiscoveryFailure(Exception ex)
        {
            var message = Resources.RunDiscoveryFailureMessage;
            _logger.LogMessage(RunDiscoveryFailureId, DesktopApplianceCategoryId, MessageType.Critical, ex, message);
        }

        public void LogMissingDiscoveryServiceUrl()
        {
            var message = Resources.MissingDiscoveryServiceUrlMessage;
            // Takes no exception, so the entry carries the fixed message alone.
            _logger.LogMessage(MissingDiscoveryServiceUrlId, DesktopApplianceCategoryId, MessageType.Critical, null, message);
        }

        public void LogDiscoveryServiceFailure(Exception ex)
        {
            var message = Resources.DiscoveryServiceFailureMessage;
            _logger.LogMessage(DiscoveryServiceFailureId, DesktopApplianceCategoryId, MessageType.Critical, ex, message);
        }

        public void LogMissingEndpointsServiceUrl()
        {
            var message = Resources.MissingEndpointsServiceUrlMessage;
            _logger.LogMessage(MissingEndpointsServiceUrlId, DesktopApplianceCategoryId, MessageType.Critical, null, message);
        }

        public void LogEndpointsServiceFailure(Exception ex)
        {
            var message = Resources.EndpointsServiceFailureMessage;
            _logger.LogMessage(EndpointsServiceFailureId, DesktopApplianceCategoryId, MessageType.Critical, ex, message);
        }

        public void LogListFailure(Exception ex)
        {
            var message = Resources.ListFailureMessage;
            // List, launch and power-off failures log as errors, one step below the critical
            // discovery and configuration failures above.
            _logger.LogMessage(ListFailureId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogMultipleDesktopsFound(string username, int count)
        {
            // The user name fills placeholder {0} and the count fills {1}; for example, user
            // "user1" with count 3 gives both values in that order. A resource text with fewer
            // placeholders leaves the extra argument out, while one with more throws
            // FormatException.
            var message = String.Format(Resources.MultipleDesktopsFoundMessage, username, count);
            _logger.LogMessage(MultipleDesktopsFoundId, DesktopApplianceCategoryId, MessageType.Warning, null, message);
        }

        public void LogLaunchFailure(Exception ex)
        {
            var message = Resources.LaunchFailureMessage;
            _logger.LogMessage(LaunchFailureId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogPowerOffFailure(Exception ex)
        {
            var message = Resources.PowerOffFailureMessage;
            _logger.LogMessage(PowerOffFailureId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogClientIndicatedIcaLaunchError(string username)
        {
            // The user name is formatted into the warning. No exception is passed because this
            // method takes none.
            var message = String.Format(Resources.ClientIndicatedIcaLaunchErrorMessage, username);
            _logger.LogMessage(ClientIndicatedIcaLaunchErrorId, DesktopApplianceCategoryId, MessageType.Warning, null, message);
        }

        public void LogClientIndicatedLaunchZoneError(string username)
        {
            var message = String.Format(Resources.ClientIndicatedLaunchZoneErrorMessage, username);
            _logger.LogMessage(ClientIndicatedLaunchZoneErrorId, DesktopApplianceCategoryId, MessageType.Warning, null, message);
        }

        public void LogLogoffFailure(Exception ex)
        {
            // The exception's message fills the text's placeholder, and the exception is also
            // passed so its details travel with the entry. A null ex throws NullReferenceException
            // on ex.Message before anything is logged.
            var message = String.Format(Resources.LogoffFailureMessage, ex.Message);
            _logger.LogMessage(LogoffFailureId, DesktopApplianceCategoryId, MessageType.Warning, ex, message);
        }

        public void LogInvalidPrimaryToken(Exception ex)
        {
            var message = String.Format(Resources.InvalidPrimaryTokenMessage, ex.Message);
            _logger.LogMessage(InvalidPrimaryTokenId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogNetworkFailureDuringAuthentication(WebException webException)
        {
            // Same pattern for a WebException: its message goes into the text and the exception
            // itself is passed too.
            var message = String.Format(Resources.NetworkFailureDuringAuthenticationMessage, webException.Message);
            _logger.LogMessage(NetworkFailureDuringAuthenticationId, DesktopApplianceCategoryId, MessageType.Error, webException, message);
        }

        public void LogExplicitProtocolNotAvailable(ProtocolNotAvailableException ex)
        {
            // The explicit and federated variants differ only in resource text and event id; both
            // take the exception's message into the text.
            var message = String.Format(Resources.ExplicitProtocolNotAvailableMessage, ex.Message);
            _logger.LogMessage(ExplicitProtocolNotAvailableId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogFederatedProtocolNotAvailable(ProtocolNotAvailableException ex)
        {
            var message = String.Format(Resources.FederatedProtocolNotAvailableMessage, ex.Message);
            _logger.LogMessage(FederatedProtocolNotAvailableId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogNullChallengeDuringProtocolEnumeration(NullChallengeException ex)
        {
            // Unlike the neighbouring authentication methods, this text takes nothing from the
            // exception, though the exception is still passed.
            var message = Resources.NullChallengeDuringProtocolEnumerationMessage;
            _logger.LogMessage(NullChallengeDuringProtocolEnumerationId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogUnexpectedResponseDuringAuthentication(Exception ex)
        {
            // Accepts any Exception; it and the general failure below both log as errors with the
            // exception's message in the text.
            var message = String.Format(Resources.UnexpectedResponseDuringAuthenticationMessage, ex.Message);
            _logger.LogMessage(UnexpectedResponseDuringAuthenticationId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }

        public void LogGeneralFailureDuringAuthentication(Exception ex)
        {
            var message = String.Format(Resources.GeneralFailureDuringAuthenticationMessage, ex.Message);
            _logger.LogMessage(GeneralFailureDuringAuthenticationId, DesktopApplianceCategoryId, MessageType.Error, ex, message);
        }
    }
}
