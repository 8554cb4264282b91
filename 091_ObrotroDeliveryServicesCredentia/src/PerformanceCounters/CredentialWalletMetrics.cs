/*
 * Publishes wallet activity to named performance counters in one category: timings for store,
 * retrieve and delete, the current entry count, purge duration, missed purge cycles and garbage
 * collection figures. The service reports operation timings through the three-method interface,
 * and the wallet's collection reports counts and purge data through the collection metrics
 * interface, so one instance serves both callers. The counters are created with the object, set to
 * zero in the constructor and released in Dispose; after Dispose every counter field is null.
 */
using System;
using Obrotro.DeliveryServices.DataContainer;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters
{
    public class CredentialWalletMetrics : ICredentialWalletMetrics, ISecureEntryCollectionMetrics
    {
        /// <summary>
        /// Each averaging counter takes one duration per operation through RecordDuration; the
        /// constructor sets its total item count to zero.
        /// </summary>
        private AveragingRateTotalCounter deleteEntryCounter = new AveragingRateTotalCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.DeleteCounterBaseName);
        private AveragingRateTotalCounter storeEntryCounter = new AveragingRateTotalCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.StoreCounterBaseName);
        private AveragingRateTotalCounter retrieveEntryCounter = new AveragingRateTotalCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.RetrieveCounterBaseName);
        private Int64ItemsCounter entryCountPerfCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.EntryCountName);
        private MicrosecondTimeCounter purgeTimePerfCounter = new MicrosecondTimeCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.PurgeTimeName);
        private Int64ItemsCounter purgeMissedCountPerfCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.PurgeMissedCountName);
        private Int64ItemsCounter maxGenerationToPurgeCountPerfCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.MaxGenerationToPurgeCountName);
        private Int64ItemsCounter gcGeneration0CollectionCountPerfCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.GCGeneration0CollectionCountName);
        private Int64ItemsCounter gcGeneration1CollectionCountPerfCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.GCGeneration1CollectionCountName);
        private Int64ItemsCounter gcGeneration2CollectionCountPerfCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.GCGeneration2CollectionCountName);

        /// <summary>
        /// Sets all ten counters to zero, so every reading starts at zero when the instance is
        /// built.
        /// </summary>
        public CredentialWalletMetrics()
        {
            purgeTimePerfCounter.SetDuration(TimeSpan.Zero);
            entryCountPerfCounter.SetValue(0L);
            deleteEntryCounter.SetTotalItems(0L);
            storeEntryCounter.SetTotalItems(0L);
            retrieveEntryCounter.SetTotalItems(0L);
            purgeMissedCountPerfCounter.SetValue(0L);
            maxGenerationToPurgeCountPerfCounter.SetValue(0L);
            gcGeneration0CollectionCountPerfCounter.SetValue(0L);
            gcGeneration1CollectionCountPerfCounter.SetValue(0L);
            gcGeneration2CollectionCountPerfCounter.SetValue(0L);
        }

        /// <summary>
        /// Disposes each counter once and nulls its field, so a second call skips all of them.
        /// </summary>
        public void Dispose()
        {
            if (deleteEntryCounter != null)
            {
                deleteEntryCounter.Dispose();
                deleteEntryCounter = null;
            }
            if (storeEntryCounter != null)
            {
                storeEntryCounter.Dispose();
                storeEntryCounter = null;
            }
            if (retrieveEntryCounter != null)
            {
                retrieveEntryCounter.Dispose();
                retrieveEntryCounter = null;
            }
            if (entryCountPerfCounter != null)
            {
                entryCountPerfCounter.Dispose();
                entryCountPerfCounter = null;
            }
            if (purgeTimePerfCounter != null)
            {
                purgeTimePerfCounter.Dispose();
                purgeTimePerfCounter = null;
            }
            if (purgeMissedCountPerfCounter != null)
            {
                purgeMissedCountPerfCounter.Dispose();
                purgeMissedCountPerfCounter = null;
            }
            if (maxGenerationToPurgeCountPerfCounter != null)
            {
                maxGenerationToPurgeCountPerfCounter.Dispose();
                maxGenerationToPurgeCountPerfCounter = null;
            }
            if (gcGeneration0CollectionCountPerfCounter != null)
            {
                gcGeneration0CollectionCountPerfCounter.Dispose();
                gcGeneration0CollectionCountPerfCounter = null;
            }
            if (gcGeneration1CollectionCountPerfCounter != null)
            {
                gcGeneration1CollectionCountPerfCounter.Dispose();
                gcGeneration1CollectionCountPerfCounter = null;
            }
            if (gcGeneration2CollectionCountPerfCounter != null)
            {
                gcGeneration2CollectionCountPerfCounter.Dispose();
                gcGeneration2CollectionCountPerfCounter = null;
            }
        }

        /// <summary>
        /// Unlike ReportPurgeGCData, this method and the next two use their counter without a null
        /// check, so they need to run before Dispose.
        /// </summary>
        public void ReportStore(TimeSpan storeDuration)
        {
            storeEntryCounter.RecordDuration(storeDuration);
        }

        public void ReportRetrieve(TimeSpan readDuration)
        {
            retrieveEntryCounter.RecordDuration(readDuration);
        }

        public void ReportDelete(TimeSpan deleteDuration)
        {
            deleteEntryCounter.RecordDuration(deleteDuration);
        }

        /// <summary>
        /// Adds one to the missed purge cycle counter on each call.
        /// </summary>
        public void ReportPurgeTimedOut()
        {
            purgeMissedCountPerfCounter.Increment();
        }

        /// <summary>
        /// Records the highest generation the purge will target and samples GC.CollectionCount for
        /// generations 0 to 2, which is the number of collections of each generation since the
        /// process started. Every counter is checked for null first, so after Dispose this call
        /// changes nothing.
        /// </summary>
        public void ReportPurgeGCData(int maxGenerationToPurge)
        {
            if (maxGenerationToPurgeCountPerfCounter != null)
            {
                maxGenerationToPurgeCountPerfCounter.SetValue(maxGenerationToPurge);
            }
            if (gcGeneration0CollectionCountPerfCounter != null)
            {
                gcGeneration0CollectionCountPerfCounter.SetValue(GC.CollectionCount(0));
            }
            if (gcGeneration1CollectionCountPerfCounter != null)
            {
                gcGeneration1CollectionCountPerfCounter.SetValue(GC.CollectionCount(1));
            }
            if (gcGeneration2CollectionCountPerfCounter != null)
            {
                gcGeneration2CollectionCountPerfCounter.SetValue(GC.CollectionCount(2));
            }
        }

        /// <summary>
        /// Overwrites the entry count with an absolute value instead of adding to it; for example,
        /// two calls with 5 and then 3 leave 3.
        /// </summary>
        public void ReportEntryCount(int entryCount)
        {
            entryCountPerfCounter.SetValue(entryCount);
        }

        /// <summary>
        /// Sets the purge time counter from purgeDuration and, through ReportEntryCount, replaces
        /// the entry count with the count left after the purge.
        /// </summary>
        public void ReportPurgeInfo(TimeSpan purgeDuration, int purgedCount, int currentEntryCount)
        {
            purgeTimePerfCounter.SetDuration(purgeDuration);
            ReportEntryCount(currentEntryCount);
        }
    }
}
