/*
 * Holds the category and counter names shared by the installer and the code that writes the
 * counters.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.PerformanceCounters {
    public class PerformanceCounterConstants {
        /// <summary>
        /// These strings are the names registered with Windows, so renaming one requires
        /// reinstalling the category, or opening the counter by its new name fails.
        /// </summary>
        public const string Category = "Obrotro Credential Wallet";
        public const string DeleteCounterBaseName = "Delete Entry";
        public const string StoreCounterBaseName = "Store Entry";
        public const string RetrieveCounterBaseName = "Retrieve Entry";

        public const string EntryCountName = "Entry Count";
        /// <summary>
        /// The unit is part of the name, so values written to this counter should be in
        /// microseconds.
        /// </summary>
        public const string PurgeTimeName = "Purge Entries Time (Microseconds)";
        public const string PurgeMissedCountName = "Number of missed purge cycles";
        public const string MaxGenerationToPurgeCountName = "The maximum generation of entries to purge";

        public const string GCGeneration0CollectionCountName = "The GC Generation 0 collection count";
        public const string GCGeneration1CollectionCountName = "The GC Generation 1 collection count";
        public const string GCGeneration2CollectionCountName = "The GC Generation 2 collection count";
    }
}
