using System;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// The metrics of a collection that nobody has asked for: every report is dropped.
    /// </summary>
    public class NulISecureEntryCollectionMetrics : ISecureEntryCollectionMetrics
    {
        public void ReportEntryCount(int entryCount)
        {
        }

        public void ReportPurgeInfo(TimeSpan purgeDuration, int purgedCount, int currentEntryCount)
        {
        }

        public void ReportPurgeTimedOut()
        {
        }

        public void ReportPurgeGCData(int maxGenerationToPurge)
        {
        }
    }
}
