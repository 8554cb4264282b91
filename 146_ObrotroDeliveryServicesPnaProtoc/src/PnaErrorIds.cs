/*
 * Holds the error id strings that PNA error results carry to the client. CharlotteError takes its
 * value from WireException's generic other-error id, and the rest are literal strings. The
 * controllers shown use CharlotteError for a missing request message and
 * CharlotteErrorBadCredentials when the gateway state cannot be read.
 */
using com.obrotro.wing.core.xmlclient.types;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    public class PnaErrorIds
    {
        public static readonly string ResourceUnavailableError = "ResourceUnavailable";
        public static readonly string AppRemovedError = "AppRemoved";
        public static readonly string SessionLimitError = "ActiveSessionLimitReached";
        public static readonly string NoAvailableWorkstationError = "NoAvailableWorkstation";
        public static readonly string WorkstationConnectionRefusedError = "WorkstationConnectionRefused";
        public static readonly string WorkstationInMaintenanceError = "WorkstationInMaintenance";
        public static readonly string OperationInProgressError = "OperationInProgress";
        
        /// <summary>
        /// Follows the library constant rather than a literal, so it changes if that constant
        /// changes.
        /// </summary>
        public static readonly string CharlotteError = WireException.ErrorId_CharlotteErrorOther;
        public static readonly string CharlotteErrorBadCredentials = "CharlotteErrorBadCredentials";
        public static readonly string CharlotteErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";
        public static readonly string CharlotteErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";
        public static readonly string CharlotteErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";
        public static readonly string CharlotteErrorAccountDisabled = "CharlotteErrorAccountDisabled";
        public static readonly string CharlotteErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";

    }
}
