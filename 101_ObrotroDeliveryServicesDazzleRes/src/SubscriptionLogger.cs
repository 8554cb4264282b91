/*
 * Writes subscription events to the shared Logger under a single category, giving each kind of
 * event its own short code. Every method fills a format string from Resources with its arguments
 * and passes code, category, message type, exception and text to Logger.LogMessage. The two
 * data-source methods first run the connection string through MaskPassword so password values are
 * replaced before logging. Conflict methods take the message type from the caller, while the
 * data-source and size-limit methods always log as errors.
 */
using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription
{
    [LoggingConstantsClass]
    public static class SubscriptionLogger
    {
        [LoggingCategory(("Resource Subscription"))]
        private const short Category = 2003;

        /// <summary>
        /// Codes are distinct within Category, so each identifies one event; a new event needs an
        /// unused number.
        /// </summary>
        private const short DataSourceErrorCode = 1;
        private const short DataConflictSubscribeCode = 2;
        private const short DataConflictUnsubscribeCode = 3;
        private const short DataConflictFolderOperationsCode = 4;
        private const short DataConflictListFoldersCode = 5;
        private const short DataConflictUpdateSubscriptionCode = 6;
        private const short DataConflictPropertiesTooLarge = 7;
        private const short DataSourceUnavailableCode = 8;

        public static void LogDataSourceError(string connectionString, string providerName, Exception exception)
        {

            // Masking happens before formatting, so the message never holds the raw connection
            // string.
            var message = string.Format(Resources.DataSourceError, MaskPassword(connectionString), providerName);
            Logger.LogMessage(DataSourceErrorCode, Category, MessageType.Error,
                              exception, message);
        }

        public static void LogDataSourceUnavailable(string connectionString, string providerName, Exception exception)
        {

            var message = string.Format(Resources.DataSourceUnavailable, MaskPassword(connectionString), providerName);
            Logger.LogMessage(DataSourceUnavailableCode, Category, MessageType.Error,
                              exception, message);
        }

        public static void LogDataConflictSubscribe(MessageType messageType, string resourceId, Exception exception)
        {
            var message = string.Format(Resources.DataConflictSubscribe, resourceId);
            Logger.LogMessage(DataConflictSubscribeCode, Category, messageType, exception, message);
        }

        public static void LogDataConflictUnsubscribe(MessageType messageType, string resourceId, Exception exception)
        {
            var message = string.Format(Resources.DataConflictUnsubscribe, resourceId);
            Logger.LogMessage(DataConflictUnsubscribeCode, Category, messageType, exception, message);
        }

        public static void LogDataConflictUpdateSubscription(MessageType messageType, string resourceId, Exception exception)
        {
            var message = string.Format(Resources.DataConflictUpdateSubscription, resourceId);
            Logger.LogMessage(DataConflictUpdateSubscriptionCode, Category, messageType, exception, message);
        }

        public static void LogDataConflictFolderOperations(MessageType messageType, Exception exception)
        {
            // Uses the resource text as is; no format arguments are applied.
            var message = Resources.DataConflictFolderOperations;
            Logger.LogMessage(DataConflictFolderOperationsCode, Category, messageType, exception, message);
        }

        public static void LogDataConflictListFolders(MessageType messageType, Exception exception)
        {
            var message = Resources.DataConflictListFolders;
            Logger.LogMessage(DataConflictListFoldersCode, Category, messageType, exception, message);
        }

        public static void LogDataConflictPropertiesTooLarge(int size, int maximumSize)
        {
            var message = string.Format(Resources.DataConflictPropertiesMaximumSizeExceeded, size, maximumSize);
            // No exception is passed: this event comes from a size check, not a caught failure.
            Logger.LogMessage(DataConflictPropertiesTooLarge, Category, MessageType.Error, null, message);
        }

        /// <summary>
        /// Returns null or empty input unchanged. For "Server=s1;Pwd=abc;User Id=u" there are three
        /// parts; the second has key Pwd, so it becomes "Pwd=*****", and the result is
        /// "Server=s1;Pwd=*****;User Id=u". Other parts are returned as given.
        /// </summary>
        private static string MaskPassword(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
                return connectionString;

            var parts = connectionString.Split(';');
            for (var i = 0; i < parts.Length; i++)
            {
                // The key is the text before the first '=', trimmed and compared ignoring case, so
                // " PASSWORD =x" matches and is rewritten with the trimmed key.
                var key = parts[i].Split('=')[0].Trim();
                if (string.Equals(key, "Password", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(key, "Pwd", StringComparison.OrdinalIgnoreCase))
                {
                    parts[i] = key + "=*****";
                }
            }
            // Split kept empty segments, such as one after a trailing ';', so joining gives back
            // the same layout.
            return string.Join(";", parts);
        }
    }
}
