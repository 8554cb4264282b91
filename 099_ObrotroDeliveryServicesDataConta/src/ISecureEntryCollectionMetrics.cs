using System;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// Receives the counts and timings of a <see cref="SecureEntryCollection{TKey,TValue}"/>.
    /// </summary>
    public interface ISecureEntryCollectionMetrics
    {
        void ReportEntryCount(int entryCount);

        void ReportPurgeInfo(TimeSpan purgeDuration, int purgedCount, int currentEntryCount);

        void ReportPurgeTimedOut();

        void ReportPurgeGCData(int maxGenerationToPurge);
    }
}
