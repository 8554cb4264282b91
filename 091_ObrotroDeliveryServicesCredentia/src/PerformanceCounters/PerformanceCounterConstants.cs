/*
 * Holds the category and counter names that the metrics class uses to create its ten performance
 * counters, all under one category.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters
{
    public class PerformanceCounterConstants
    {
        /// <summary>
        /// All counters are created under this one category; the names below tell them apart within
        /// it.
        /// </summary>
        public const string Category = "Obrotro Credential Wallet";
        public const string DeleteCounterBaseName = "Delete Entry";
        public const string StoreCounterBaseName = "Store Entry";
        public const string RetrieveCounterBaseName = "Retrieve Entry";
        public const string EntryCountName = "Entry Count";
        /// <summary>
        /// The purge time counter's name states its unit, microseconds.
        /// </summary>
        public const string PurgeTimeName = "Purge Entries Time (Microseconds)";
        public const string PurgeMissedCountName = "Number of missed purge cycles";
        public const string MaxGenerationToPurgeCountName = "The maximum generation of entries to purge";
        public const string GCGeneration0CollectionCountName = "The GC Generation 0 collection count";
        public const string GCGeneration1CollectionCountName = "The GC Generation 1 collection count";
        public const string GCGeneration2CollectionCountName = "The GC Generation 2 collection count";
    }
}
