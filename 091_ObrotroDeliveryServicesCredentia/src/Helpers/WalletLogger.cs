namespace Obrotro.DeliveryServices.CredentialWallet.Helpers
{
    using System;

    using Obrotro.DeliveryServices.CredentialWallet.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;

    /// <summary>
    /// Wallet Logging
    /// </summary>
    [LoggingConstantsClassAttribute]
    public class WalletLogger
    {
        #region Logging

        /// <summary>
        /// Category shared by every event this class writes; each event below is told apart by its
        /// own short code within it.
        /// </summary>
        [LoggingCategoryAttribute("Credential Wallet")]
        public const short CredentialWalletCategory = 2301;

        /// <summary>
        /// Codes identify events in the service log, so changing an existing value separates old
        /// and new entries of the same event.
        /// </summary>
        private const short ServiceOpenedCode = 1;
        private const short ServiceTerminatingCode = 2;
        private const short TerminateTimeoutCode = 3;
        private const short TerminateExceptionCode = 4;
        private const short ServiceClosingCode = 5;
        private const short ServiceFaultedCode = 6;
        /// <summary>
        /// Shared by both the write-lock and the upgradeable-lock timeout events, so the code alone
        /// does not say which lock timed out; the message text does.
        /// </summary>
        private const short TimeoutAquiringWriteLockCode = 7;

        private const short StoreEntryErrorCode = 8;

        private const short RetrieveEntryErrorCode = 9;

        private const short DeleteEntryErrorCode = 10;

        private const short FailedToCreateReplicationChannelCode = 11;
        private const short ReplicationOpenedCode = 12;
        private const short ReplicationOnlineCode = 13;
        private const short ReplicationOfflineCode = 14;
        private const short FailedToOpenMeshCode = 15;
        private const short NoReplicationAuthorizerCode = 16;
        private const short ReplicationAuthorizationDisabledCode = 17;
        private const short ReplicationFaultedCode = 18;

        #region TimeoutAquiringWriteLock

        /// <summary>
        /// Used to report an timout whilst aquiring a write lock
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        public static void TimeoutAquiringWriteLock(string action)
        {
            TraceHelper.Tracer.WriteWarning("A timeout occured waiting for a write-lock for: {0}", action);
            // The event has no exception attached; the action name is the only context logged for
            // it.
            Logger.LogMessage(TimeoutAquiringWriteLockCode, CredentialWalletCategory, MessageType.WARN, null, 
                string.Format(Resources.TimeoutAquiringWriteLockFormat, action));
        }

        #endregion
        #region TimeoutAquiringUpgradeableLock

        /// <summary>
        /// Used to report an timout whilst aquiring an upgradeable lock
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        public static void TimeoutAquiringUpgradeableLock(string action)
        {
            TraceHelper.Tracer.WriteWarning("A timeout occured waiting for an upgradeable lock for: {0}", action);
            // Logged under the write-lock code as well, since no separate upgradeable-lock code is
            // defined.
            Logger.LogMessage(TimeoutAquiringWriteLockCode, CredentialWalletCategory, MessageType.WARN, null, string.Format(Resources.TimeoutAquiringUpgradeableLockFormat, action));
        }

        #endregion
        #region StoreEntryError

        /// <summary>
        /// An error occured storing an entry
        /// </summary>
        /// <param name="ex">The exception associated with the error</param>
        public static void StoreEntryError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("An error occured storing an entry: {0}", ex);
            // The exception goes to both the trace and the logged event, while the message text
            // stays a fixed resource string.
            Logger.LogMessage(
                StoreEntryErrorCode, CredentialWalletCategory, MessageType.ERROR, ex, Resources.StoreError);
        }
        #endregion
        #region RetrieveEntryError

        /// <summary>
        /// An error occured retrieving an entry
        /// </summary>
        /// <param name="ex">The exception associated with the error</param>
        public static void RetrieveEntryError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("An error occured retrieving an entry: {0}", ex);
            Logger.LogMessage(RetrieveEntryErrorCode, CredentialWalletCategory, MessageType.ERROR, ex, Resources.RetrieveError);
        }
        #endregion
        #region DeleteEntryError

        /// <summary>
        /// An error occured deleting an entry
        /// </summary>
        /// <param name="ex">The exception associated with the error</param>
        public static void DeleteEntryError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("An error occured deleting an entry: {0}", ex);
            Logger.LogMessage(DeleteEntryErrorCode, CredentialWalletCategory, MessageType.ERROR, ex, Resources.DeleteError);
        }
        #endregion

        /// <summary>
        /// Reports a failure to create a replication channel
        /// </summary>
        /// <param name="ex">
        /// The exception that describes why
        /// </param>
        public static void FailedToCreateReplicationChannel(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Failed to create replication channel: {0}", ex);
            Logger.LogMessage(FailedToCreateReplicationChannelCode, CredentialWalletCategory, MessageType.ERROR, ex, Resources.FailedToCreateReplicationChannel);
        }

        /// <summary>
        /// Reports an opened uri
        /// </summary>
        /// <param name="address">The replication uri address</param>
        public static void ReplicationOpened(Uri address)
        {
            // The trace is verbose only, but an INFO event is still logged for every open.
            TraceHelper.Tracer.WriteVerbose("Replication node opened at: {0}", address);
            Logger.LogMessage(
                ReplicationOpenedCode, CredentialWalletCategory, MessageType.INFO, null, string.Format(Resources.ReplicationOpenedFormat, address));
        }

        /// <summary>
        /// Reports online
        /// </summary>
        public static void ReplicationOnline()
        {
            TraceHelper.Tracer.WriteVerbose("Replication node is On-line");
            Logger.LogMessage(
                ReplicationOnlineCode, CredentialWalletCategory, MessageType.INFO, null, Resources.ReplicationOnline);

        }

        /// <summary>
        /// Reports Offline
        /// </summary>
        public static void ReplicationOffline()
        {
            // Going offline is a warning, not an error, as the node is expected to come back.
            TraceHelper.Tracer.WriteWarning("Replication node is Off-line");
            Logger.LogMessage(
                ReplicationOfflineCode, CredentialWalletCategory, MessageType.WARN, null,
                Resources.ReplicationOffline);
        }

        /// <summary>
        /// Reports Faulted
        /// </summary>
        public static void ReplicationFaulted()
        {
            // A faulted node does not recover by itself, which is why the trace text asks for a
            // restart and the event is an error.
            TraceHelper.Tracer.WriteError("Replication node has faulted, RESTART");
            Logger.LogMessage(
                ReplicationFaultedCode, CredentialWalletCategory, MessageType.ERROR, null,
                Resources.ReplicationFaulted);
        }

        /// <summary>
        /// Reports failure to open the replication channel mesh
        /// </summary>
        /// <param name="ex">
        /// The exception that describes why
        /// </param>
        public static void FailedToOpenMesh(Exception ex)
        {
            // The trace is only verbose although the logged event is an error carrying the
            // exception.
            TraceHelper.Tracer.WriteVerbose("Failed to open replication mesh: {0}", ex);
            Logger.LogMessage(FailedToOpenMeshCode, CredentialWalletCategory, MessageType.ERROR, ex, Resources.FailedToOpenMesh);
        }

        /// <summary>
        /// Reports missing replication authorization
        /// </summary>
        public static void NoReplicationAuthorizer()
        {
            // Logged as an error because the connection is refused when no authorizer is set.
            TraceHelper.Tracer.WriteVerbose("There is no Replication authorization, refuse connection");
            Logger.LogMessage(NoReplicationAuthorizerCode, CredentialWalletCategory, MessageType.ERROR, null, Resources.NoReplicationAuthorizer);
        }

        /// <summary>
        /// Reports Security has been disabled for replicating the Credential Wallet entries
        /// </summary>
        public static void ReplicationSecurityDisabled()
        {
            // A warning each time replication runs without authorization, so the setting shows up
            // in the log.
            TraceHelper.Tracer.WriteWarning("Security has been disabled for replicating the Credential Wallet entries");
            Logger.LogMessage(
                ReplicationAuthorizationDisabledCode, CredentialWalletCategory, MessageType.WARN, null, Resources.ReplicationSecurityDisabled);
        }

        #endregion

        #region ServiceOpened

        /// <summary>
        /// Used to report a successful open event
        /// </summary>
        /// <param name="address">The address.</param>
        public static void ServiceOpened(Uri address)
        {
            // Information level, so it reaches the trace at the default level as well as the log.
            TraceHelper.Tracer.WriteInformation("The WCF Credential Wallet Service opened at: {0}.", address);
            Logger.LogMessage(ServiceOpenedCode, CredentialWalletCategory, MessageType.INFO, null, string.Format(Resources.ServiceOpenedFormat, address));
        }

        #endregion
        #region ServiceClosing

        /// <summary>
        /// Used to report when a service is closing.
        /// </summary>
        public static void ServiceClosing()
        {
            TraceHelper.Tracer.WriteInformation("The WCF service is closing.");
            Logger.LogMessage(ServiceClosingCode, CredentialWalletCategory, MessageType.INFO, null, Resources.ServiceClosing);
        }

        #endregion
        #region ServiceTerminating

        /// <summary>
        /// Used to report when a service is terminating.
        /// </summary>
        public static void ServiceTerminating()
        {
            TraceHelper.Tracer.WriteInformation("Terminating the WCF service.");
            Logger.LogMessage(ServiceTerminatingCode, CredentialWalletCategory, MessageType.INFO, null, Resources.TerminatingService);
        }

        #endregion
        #region TerminationTimeout

        /// <summary>
        /// Used to report an timout whilst terminating a service.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void TerminationTimeout(Exception exception)
        {
            TraceHelper.Tracer.WriteWarning("Timeout during WCF Service termination: {0}", exception);
            // The exception is traced but not attached to the logged event, which carries only the
            // fixed timeout text.
            Logger.LogMessage(TerminateTimeoutCode, CredentialWalletCategory, MessageType.WARN, null, Resources.TerminateTimeout);
        }

        #endregion
        #region TerminationError

        /// <summary>
        /// Used to report an error when terminating a service.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public static void TerminationError(Exception exception)
        {
            //// Exception messages are critical and are logged to the Event Log
            TraceHelper.Tracer.WriteError("The following error occurred whilst terminating the WCF service: {0}", exception);
            // Unlike a timeout, the exception is attached to the logged event.
            Logger.LogMessage(TerminateExceptionCode, CredentialWalletCategory, MessageType.ERROR, exception, Resources.TerminateException);
        }

        #endregion
        #region ServiceFaulted

        /// <summary>
        /// Used to report when the service faults.
        /// </summary>
        public static void ServiceFaulted()
        {
            //// Exception messages are critical and are logged to the Event Log
            TraceHelper.Tracer.WriteError("The WCF service faulted");
            // No exception is available here; the fault state is recorded as an error event.
            Logger.LogMessage(ServiceFaultedCode, CredentialWalletCategory, MessageType.ERROR, null, Resources.ServiceFaulted);
        }

        #endregion
    }
}
