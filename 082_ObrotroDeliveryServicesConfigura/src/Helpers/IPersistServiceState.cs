/*
 * Declares storage for the replication service's status: sync start and end times, last error,
 * update status, update progress, synchronisation level and notification times. Most values have a
 * global getter/setter pair plus a pair keyed by server name. GetServerNames returns a list of
 * server names.
 */
using System;
using System.Security;
using System.Collections.Generic;

using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    public interface IPersistServiceState
    {
        IList<string> GetServerNames();
        void SetLastSyncStartTime(DateTime lastStart);
        void SetServerLastSyncStartTime(string server, DateTime lastStart);
        DateTime GetLastSyncStartTime();
        DateTime GetServerLastSyncStartTime(string server);
        
        void SetLastSyncEndTime(DateTime lastEnd);
        void SetServerLastSyncEndTime(string server, DateTime lastEnd);

        /// <summary>
        /// Notification times exist only per server and have no global form.
        /// </summary>
        void SetLastNotificationTime(string server, DateTime lastNotify);
        DateTime GetLastNotificationTime(string server);

        DateTime GetLastSyncEndTime();
        DateTime GetServerLastSyncEndTime(string server);
        void SetLastSyncError(string errorMsg);
        void SetServerLastSyncError(string server, string errorMsg);
        string GetLastSyncError();
        string GetServerLastSyncError(string server);
        /// <summary>
        /// Update status uses the UpdateStatus type nested in ServiceStatus, which the alias above
        /// resolves to the Contract namespace.
        /// </summary>
        void SetLastUpdateStatus(ServiceStatus.UpdateStatus lastStatus);
        void SetServerLastUpdateStatus(string server, ServiceStatus.UpdateStatus lastStatus);
        ServiceStatus.UpdateStatus GetLastUpdateStatus();
        ServiceStatus.UpdateStatus GetServerLastUpdateStatus(string server);
        /// <summary>
        /// Progress is an int and, like notification times, is kept only per server.
        /// </summary>
        void SetServerLastUpdateProgress(string server, int progress);
        int GetServerLastUpdateProgress(string server);
        /// <summary>
        /// The synchronisation level is held as a Guid, both globally and per server.
        /// </summary>
        void SetSynchronisationLevel(Guid lastSyncLevel);
        void SetServerSynchronisationLevel(string server, Guid lastSyncLevel);
        Guid GetSynchronisationLevel();
        Guid GetServerSynchronisationLevel(string server);
    }
}
