/*
 * Represents an error ID taken from a response's return code, optionally with internal error type
 * and text, a property bag, suggested resolutions and a request class copied from an
 * XmlServiceErrorInfo. Properties can be read or added after construction, and adding overwrites
 * any existing key. logException writes a localised message only when ErrorId is in the static
 * loggable set and silently skips every other ID. It picks the message template by whether both
 * internal error fields are set, and it passes the arguments in fixed positional slots, with the
 * error arguments starting at {5}.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using System.Linq;

namespace com.obrotro.wing.core.xmlclient.types
{
    /// <summary>
    /// Error data for indicating an error reported in the return code element of a Charlotte response.
    /// </summary>
    public class TransactionStatusException : XmlClientException, ResolvableException
    {
        #region Static variables

        /// <summary>
        /// Holds the error IDs that logException writes. Lookup is an exact, case-sensitive match
        /// on ErrorId, so credential failures such as CharlotteErrorBadCredentials, which are
        /// absent here, are never logged.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> loggableErrors = new System.Collections.Generic.HashSet<string>
        {
            ErrorId_ChangePasswordConsistencyCheck,
            ErrorId_CharlotteErrorUnspecified,
            ErrorId_CharlotteErrorNoAlternateAddress,
            ErrorId_CharlotteAppHostUnreachable,
            ErrorId_WorkspaceControlNotTrusted,
            ErrorId_NotLicensed,
            ErrorId_CharlotteMFServerOverloaded,
            ErrorId_TicketingDisabled,
            ErrorId_Disallowed,
            ErrorId_NotRegistered,
            ErrorId_IMAError,
            ErrorId_UnsupportedAddressType,
            ErrorId_NoAvailableWorkstation,
            ErrorId_ConnectionRefused,
            ErrorId_SidEnumerationDenied,
            ErrorId_SidEnumerationFailed,
            ErrorId_WorkstationInMaintenance,
            ErrorId_NotSupported,
            ErrorId_TimedOut,
            ErrorId_WorkstationInMaintenancePowerOff,
            ErrorId_UserNotFound
        };

        #endregion

        #region Constants

        /// <summary>
        /// Property for Retry Delay Hint.
        /// 
        /// Refer to IMA retry delay hints.
        /// The retry delay value is in milliseconds.
        /// </summary>
        public const String RETRY_DELAY_HINT = "RetryDelayHint";

        /// <summary>
        /// The IDs from here down to ErrorId_UnsupportedClientType are not in loggableErrors, so
        /// logException drops them.
        /// </summary>
        public const String ErrorId_ChangePasswordOldInvalid = "ChangePasswordOldInvalid";

        public const String ErrorId_ChangePasswordNewInvalid = "ChangePasswordNewInvalid";

        public const String ErrorId_ChangePasswordFailed = "ChangePasswordFailed";

        public const String ErrorId_CharlotteErrorBadCredentials = "CharlotteErrorBadCredentials";

        public const String ErrorId_CharlotteErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";

        public const String ErrorId_CharlotteErrorAccountDisabled = "CharlotteErrorAccountDisabled";

        public const String ErrorId_CharlotteErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";

        public const String ErrorId_CharlotteErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";

        public const String ErrorId_CharlotteErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";

        public const String ErrorId_RetryRequired = "RetryRequired";

        public const String ErrorId_ActiveSessionLimitReached = "ActiveSessionLimitReached";

        public const String ErrorId_NotPermitted = "OperationNotPermitted";

        public const String ErrorId_NoMachine = "NoMachineFoundForUser";

        public const String ErrorId_NotFound = "ResourceNotFound";

        public const String ErrorId_OperationInProgress = "OperationInProgress";

        public const String ErrorId_ResourceUnavailable = "ResourceUnavailable";

        public const String ErrorId_AccessDenied = "AccessDeniedToUser";

        public const String ErrorId_UnsupportedClientType = "UnsupportedClientType";

        /// <summary>
        /// This ID and every ID after it, up to and including ErrorId_UserNotFound, are listed in
        /// loggableErrors.
        /// </summary>
        public const String ErrorId_ChangePasswordConsistencyCheck = "ChangePasswordConsistencyCheck";

        public const String ErrorId_CharlotteErrorUnspecified = "CharlotteErrorUnspecified";
        public const String ErrorId_CharlotteErrorNoAlternateAddress = "CharlotteErrorNoAlternateAddress";

        public const String ErrorId_CharlotteAppHostUnreachable = "CharlotteAppHostUnreachable";

        public const String ErrorId_WorkspaceControlNotTrusted = "WorkspaceControlNotTrusted";

        public const String ErrorId_NotLicensed = "NotLicensed";

        public const String ErrorId_CharlotteMFServerOverloaded = "CharlotteMFServerOverloaded";

        public const String ErrorId_TicketingDisabled = "TicketingDisabled";

        public const String ErrorId_Disallowed = "Disallowed";

        public const String ErrorId_NotRegistered = "NotRegistered";

        /// <summary>
        /// Error ID to indicate an IMA internal error.
        /// </summary>
        public const String ErrorId_IMAError = "IMAError";

        public const String ErrorId_UnsupportedAddressType = "UnsupportedAddressType";

        public const String ErrorId_NoAvailableWorkstation = "NoAvailableWorkstation";

        /// <summary>
        /// Has the same string value as WireException.ErrorId_ConnectionRefused, so the two can
        /// only be told apart by the exception type.
        /// </summary>
        public const String ErrorId_ConnectionRefused = "ConnectionRefused";

        public const String ErrorId_SidEnumerationDenied = "SidEnumerationDenied";

        public const String ErrorId_SidEnumerationFailed = "SidEnumerationFailed";

        public const String ErrorId_WorkstationInMaintenance = "WorkstationInMaintenance";

        public const String ErrorId_NotSupported = "OperationNotSupported";

        public const String ErrorId_TimedOut = "ServerTimedOut";

        public const String ErrorId_WorkstationInMaintenancePowerOff = "WorkstationInMaintenancePowerOff";

        public const String ErrorId_UserNotFound = "UserNotFound";

        /// <summary>
        /// Joined with ErrorId to form the localiser key when the internal error details are
        /// missing; for example, NotLicensed gives "TransactionStatusException.NotLicensed".
        /// </summary>
        private const String MSGPREFIX_TRANS_STATUS_EXCEPTION = "TransactionStatusException.";

        /// <summary>
        /// Used instead of the per-ID key whenever both InternalErrorType and InternalError are
        /// non-null, whatever the ErrorId is.
        /// </summary>
        private const String MSGKEY_IMAERROR = "TransactionStatusException.IMAError";
        public const string RETRY_REASON = "RetryReason";
        public const string RETRY_KEY = "RetryKey";

        #endregion

        public TransactionStatusException(string errorId) : base(errorId)
        {
        }

        public TransactionStatusException(string errorId, string[] arguments) : base(errorId, arguments)
        {
        }

        /// <summary>
        /// errorInfo must not be null, because its Arguments are read in the base call before the
        /// body runs; the body then copies the internal error fields, resolutions and request
        /// class.
        /// </summary>
        public TransactionStatusException(string errorId, XmlServiceErrorInfo errorInfo) : base(errorId, errorInfo.Arguments)
        {
            this.InternalErrorType = errorInfo.InternalErrorType;
            this.InternalError = errorInfo.InternalErrorValue;
            // Replaces the empty dictionary from the field initialiser with the dictionary
            // supplied by errorInfo.
            this.properties = errorInfo.Properties;
            this.SuggestedResolutions = errorInfo.SuggestedResolutions;
            this.RequestClass = errorInfo.RequestClass;
        }

        /// <summary>
        /// The initialiser runs before every constructor body, so the two constructors that take no
        /// errorInfo leave an empty dictionary here.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Gets the text of the IMA error, for indicating an IMA internal error
        /// if ErrorId is IMA_ERROR.
        /// </summary>
        public string InternalError { get; private set; }

        /// <summary>
        /// Gets the type of the IMA error, for indicating an IMA internal error
        /// if ErrorId is IMA_ERROR.
        /// Possible values: "System", "Application"
        /// </summary>
        public String InternalErrorType { get; private set; }
        /// <summary>
        /// 得到附属信息
        /// </summary>
        /// <param name="key">附属信息的键</param>
        /// <returns>附属信息的值</returns>
        public object getProperty(string key)
        {
            return properties.GetOrDefault(key);
        }

        /// <summary>
        /// Add a property asscoiated with this exception.
        /// </summary>
        /// <param name="key">Property name.</param>
        /// <param name="value">Property value.</param>
        public void addProperty(string key, object value)
        {
            // Indexer assignment adds the key or overwrites it, so a duplicate key replaces the
            // earlier value instead of throwing as Dictionary.Add would; a null key throws
            // ArgumentNullException.
            properties[key] = value;
        }

        /// <summary>
        /// 将map中的额外信息添加此异常类中
        /// </summary>
        /// <param name="map">键值对</param>
        public void addProperties(Dictionary<string, object> map)
        {
            // Entries from map win over existing entries with the same key; a null map throws from
            // the foreach.
            foreach (var kvp in map)
            {
                properties[kvp.Key] = kvp.Value;
            }
        }

        public bool IsLoggable()
        {
            // A null ErrorId gives false, because HashSet<string>.Contains accepts null.
            return loggableErrors.Contains(ErrorId);
        }

        /// <summary>
        /// 把此异常写到事件日志中
        /// </summary>
        public override void logException(ParsedTransaction transaction, string xmlServiceStatus = null)
        {
            // Non-loggable IDs return here before any localiser lookup or formatting is done.
            if (!IsLoggable())
            {
                return;
            }

            // The size is 6 plus the number of error arguments. With two arguments the array has 8
            // entries: 0–4 are the fixed slots, 5 and 6 hold the arguments, and 7 stays null.
            object[] args = new object[(3 + 1 + 1 + 1) + (ErrorArguments.Length)];
            // Slot 0 is the request URL, followed by " [RequestClass]" when a class is set, or an
            // empty string when there is no transaction.
            args[0] = (transaction == null) ? "" : (transaction.RequestUrl
                    + ((RequestClass == null) ? "" : (" [" + RequestClass + "]")));
            args[1] = (xmlServiceStatus == null) ? "" : xmlServiceStatus;
            args[2] = (InternalErrorType == null) ? "" : InternalErrorType;
            args[3] = (InternalError == null) ? "" : InternalError;
            // Slot 4 is always empty here. It keeps the error arguments at index 5, matching
            // WireException, which puts its root-cause message in this slot.
            args[4] = "";
            for (int i = 0; i < ErrorArguments.Length; i++)
            {
                args[5 + i] = ErrorArguments[i];
            }

            String key;
            // Both fields must be set to use the IMA template; if only one is set, the per-ErrorId
            // key is used.
            if ((InternalErrorType != null) && (InternalError != null))
            {
                key = MSGKEY_IMAERROR;
            }
            else
            {
                key = MSGPREFIX_TRANS_STATUS_EXCEPTION + ErrorId;
            }
            String msg = XmlClientLocaliser.GetString(key);
            // No fallback text is supplied here, unlike the wire-error logger. A template
            // placeholder beyond the array length makes String.Format throw FormatException.
            String formattedMsg = String.Format(msg, args);
            Private.Logging.WingPrivateLogger.LogErrorMessage(formattedMsg);

        }

        #region ResolvableException Members

        public ErrorResolution[] SuggestedResolutions { get; set; }

        public bool HasSuggestedResolution(ErrorResolution resolution)
        {
            // A null array gives false instead of throwing; matching uses ErrorResolution's
            // Equals.
            return SuggestedResolutions != null && SuggestedResolutions.ToList().Contains(resolution);
        }

        #endregion

        #region Get static
        /// <summary>
        /// Returns the same static set instance, so adding to it changes which IDs every instance
        /// logs.
        /// </summary>
        public static HashSet<string> LoggableErrors
        {
            get { return loggableErrors; }
        }
        #endregion
    }
}
