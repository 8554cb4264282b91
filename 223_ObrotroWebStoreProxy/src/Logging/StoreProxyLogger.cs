/*
 * Writes the store proxy's failure events to a TraceSource, giving each kind of failure its own
 * event id under one shared category id. Each public Log method takes a message string from the
 * project resources, sometimes fills its placeholders with String.Format, and hands the event id,
 * the category, a severity, the exception and the text to a CommonLogger built once in the
 * constructor. Every method logs at Error severity except LogNoServiceRecordAvailable, which logs
 * a Warning with no exception.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.StoreProxy.Properties;
using System;
using System.Diagnostics;

namespace  Obrotro.Web.StoreProxy.Logging
{
    [LoggingConstantsClass]
    public class StoreProxyLogger
    {
        /// <summary>
        /// Every call in this class passes this same category id, so the event ids below only need
        /// to be distinct among themselves.
        /// </summary>
        [LoggingCategory("WebReceiver Store Proxy")]
        public static readonly short StoreProxyLoggerCategoryId = 3003;

        /// <summary>
        /// Ids 1 through 18 are each used by exactly one Log method below; a new event should take
        /// an unused value, since a reused id would make two failures indistinguishable by id.
        /// </summary>
        public static readonly short ListFailureId = 1;
        public static readonly short IconFailureId = 2;
        public static readonly short LaunchStatusFailureId = 3;
        public static readonly short LaunchIcaFailureId = 4;
        public static readonly short PreLaunchFailureId = 5;
        public static readonly short SubscriptionFailureId = 6;
        public static readonly short UpdateSubscriptionPositionFailureId = 7;
        public static readonly short FailureToGetTokenOrChallengeId = 8;
        public static readonly short FailureToGetIconId = 9;
        public static readonly short FailureToPersistIconInCacheId = 10;

        /// <summary>
        /// These ids belong to the session operations (list, launch, disconnect, logoff) and to
        /// power-off and the missing service record warning.
        /// </summary>
        public static readonly short ListAvailableSessionsFailureId = 11;
        public static readonly short LaunchSessionsFailureId = 12;
        public static readonly short DisconnectSessionsFailureId = 13;
        public static readonly short LogoffSessionsFailureId = 14;
        public static readonly short PowerOffFailureId = 15;
        public static readonly short NoServiceRecordAvailableId = 16;
        
        /// <summary>
        /// Ids 17 and 18 continue the sequence after 16; the next free id is 19.
        /// </summary>
        public static readonly short AssignDesktopFailureId = 17;
        public static readonly short AppShortcutLaunchValidationFailureId = 18;

        /// <summary>
        /// Built once per instance and shared by every Log method, so all events from one
        /// StoreProxyLogger go to the TraceSource given to the constructor.
        /// </summary>
        private readonly CommonLogger _logger;

        /// <summary>
        /// Each instance wraps its own CommonLogger around the supplied TraceSource.
        /// </summary>
        public StoreProxyLogger(TraceSource traceSource)
        {
            _logger = new CommonLogger(traceSource);
        }

        /// <summary>
        /// The exception is passed through unchanged, so it is logged alongside the fixed resource
        /// message rather than merged into it.
        /// </summary>
        public void LogListFailure(Exception exception)
        {
            string message = Resources.ListFailureMessage;
            _logger.LogMessage(ListFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        public void LogIconFailure(Exception exception)
        {
            string message = Resources.IconFailureMessage;
            _logger.LogMessage(IconFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);

        }

        /// <summary>
        /// Same pattern as the other failure methods: the resource text is used as is, with no
        /// formatting arguments.
        /// </summary>
        public void LogLaunchStatusFailure(Exception exception)
        {
            string message = Resources.LaunchStatusFailureMessage;
            _logger.LogMessage(LaunchStatusFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        public void LogLaunchIcaFailure(Exception exception)
        {
            string message = Resources.LaunchIcaFailureMessage;
            _logger.LogMessage(LaunchIcaFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        /// <summary>
        /// The event goes out under PowerOffFailureId, which is 15, even though this method sits
        /// among the launch methods.
        /// </summary>
        public void LogPowerOffFailure(Exception exception)
        {
            string message = Resources.PowerOffFailureMessage;
             _logger.LogMessage(PowerOffFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        /// <summary>
        /// Logs under id 17 at Error severity with the resource text unchanged.
        /// </summary>
        public void LogAssignDesktopFailure(Exception exception)
        {
            string message = Resources.AssignDesktopFailureMessage;
            _logger.LogMessage(AssignDesktopFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        public void LogPreLaunchFailure(Exception exception)
        {
            string message = Resources.PreLaunchFailureMessage;
            _logger.LogMessage(PreLaunchFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        public void LogSubscriptionFailure(Exception exception)
        {
            string message = Resources.SubscriptionFailureMessage;
            _logger.LogMessage(SubscriptionFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        /// <summary>
        /// Uses the resource message verbatim; only the token, icon-download and fixed-text pattern
        /// differ across methods.
        /// </summary>
        public void LogUpdateSubscriptionPositionFailure(Exception exception)
        {
            string message = Resources.UpdateSubscriptionPositionFailureMessage;
            _logger.LogMessage(UpdateSubscriptionPositionFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        /// <summary>
        /// The resource text is used as a composite format string with the URI as argument {0}. For
        /// example, the text "Failed: {0}" becomes "Failed: " followed by the URI's string form. A
        /// null uri leaves the placeholder empty. A placeholder index above 0 in the resource makes
        /// String.Format throw FormatException before anything is logged.
        /// </summary>
        public void LogFailureToGetTokenOrChallenge(Exception exception, Uri uri)
        {
            string message = Resources.FailureToGetTokenOrChallengeMessage;
            var messageToLog = String.Format(message, uri);
            _logger.LogMessage(FailureToGetTokenOrChallengeId, StoreProxyLoggerCategoryId, MessageType.Error, exception, messageToLog);
        }

        /// <summary>
        /// Unlike the other methods, the exception comes last here. The resource text receives
        /// resourceId as {0}, iconId as {1} and iconUrl as {2}, so the placeholders in the resource
        /// must follow that order.
        /// </summary>
        public void LogGetIconFromDSFailure(String resourceId, String iconId, String iconUrl, Exception exception)
        {
            string message = Resources.FailureToGetIconFromDSMessage;
            var messageToLog = String.Format(message, resourceId, iconId, iconUrl);
            _logger.LogMessage(FailureToGetIconId, StoreProxyLoggerCategoryId, MessageType.Error, exception, messageToLog);
        }

        /// <summary>
        /// Logs under id 10 with the persistence exception and the unformatted resource text.
        /// </summary>
        public void LogIconPersistenceException(Exception iconPersistenceException)
        {
            string message = Resources.FailureToPersistIcon;
            _logger.LogMessage(FailureToPersistIconInCacheId, StoreProxyLoggerCategoryId, MessageType.Error, iconPersistenceException, message);
        }

        /// <summary>
        /// Logs under id 18 at Error severity.
        /// </summary>
        public void LogAppShortcutLaunchValidationFailure(Exception exception)
        {
            string message = Resources.AppShortcutLaunchValidationFailureMessage;
            _logger.LogMessage(AppShortcutLaunchValidationFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        /// <summary>
        /// The session failure methods from here on all follow the fixed-text pattern and differ
        /// only in their id and resource string.
        /// </summary>
        public void LogListAvailableSessionsFailure(Exception exception)
        {
            string message = Resources.ListAvailableSessionsFailure;
            _logger.LogMessage(ListAvailableSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }
        public void LogLaunchSessionsFailure(Exception exception)
        {
            string message = Resources.LaunchSessionsFailure;
            _logger.LogMessage(LaunchSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }
        public void LogDisconnectSessionsFailure(Exception exception)
        {
            string message = Resources.DisconnectSessionsFailure;
            _logger.LogMessage(DisconnectSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }
        public void LogLogoffSessionsFailure(Exception exception)
        {
            string message = Resources.LogoffSessionsFailure;
            _logger.LogMessage(LogoffSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }
        /// <summary>
        /// This is the only warning: it has no exception to attach, so it passes null together with
        /// the plain resource text.
        /// </summary>
        public void LogNoServiceRecordAvailable()
        {
            string message = Resources.NoServiceRecordAvailable;
            _logger.LogMessage(NoServiceRecordAvailableId, StoreProxyLoggerCategoryId, MessageType.Warning, null, message);
        }

    }
}
