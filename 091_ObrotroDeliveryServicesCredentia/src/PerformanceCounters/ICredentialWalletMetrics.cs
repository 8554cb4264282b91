/*
 * Lets the service report how long each store, retrieve and delete call took, one duration per
 * call.
 */
using System;

namespace Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters
{
    public interface ICredentialWalletMetrics
    {
        void ReportStore(TimeSpan storeDuration);

        void ReportRetrieve(TimeSpan readDuration);

        void ReportDelete(TimeSpan deleteDuration);
    }
}
