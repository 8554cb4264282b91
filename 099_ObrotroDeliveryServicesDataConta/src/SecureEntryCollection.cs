using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// A thread safe dictionary of SecureEntries 
    /// </summary>
    public class SecureEntryCollection<TKey, TValue> : IDisposable 
        where TKey : SecureEntryIndex
        where TValue : ISecureEntry
    {
        #region Constants

        /// <summary>
        /// Default timeout when trying to acquire a write lock during purging
        /// </summary>
        private static readonly TimeSpan DefaultPurgeWriteLockTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        ///  Default timeout when trying to acquire a upgradeable read lock during purging
        /// </summary>
        private static readonly TimeSpan DefaultPurgeUpgradeableLockTimeout = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Default timeout when trying to acquire a write lock during adding
        /// </summary>
        private static readonly TimeSpan DefaultAddWriteLockTimeout = TimeSpan.FromSeconds(1);

        /// <summary>
        ///  Default timeout when trying to acquire a upgradeable read lock during adding
        /// </summary>
        private static readonly TimeSpan DefaultAddUpgradeableLockTimeout = TimeSpan.FromSeconds(1);

        /// <summary>
        /// The null metrics for calling out to if no other metrics object is supplied
        /// </summary>
        private static readonly NulISecureEntryCollectionMetrics nullMetrics = new NulISecureEntryCollectionMetrics();

        #endregion

        #region Fields

        /// <summary>
        /// The underlying dictionary
        /// </summary>
        private readonly IDictionary<TKey, TValue> dictionary;

        /// <summary>
        /// The lock guarding the dictionary
        /// </summary>
        private readonly ReaderWriterLockSlim readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// The metrics to report to
        /// </summary>
        private ISecureEntryCollectionMetrics metrics = nullMetrics;

        /// <summary>
        /// Defines whether dispose() has been called
        /// </summary>
        private bool disposed;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// initialises the collection using the supplied dictionary, expiration timer and lock timeouts
        /// </summary>
        /// <param name="dictionary">The dictionary to use. This allows us to pass different dictionaries to expose different default behaiors</param>
        /// <param name="expirationTimer">The timer to manage the purge cycle</param>
        /// <param name="addWriteLockTimeout">Timeout when trying to acquire a write lock during adding</param>
        /// <param name="addUpgradeableLockTimeout">Timeout when trying to acquire a upgradeable read lock during adding</param>
        /// <param name="purgeWriteLockTimeout">Timeout when trying to acquire a write lock during purging</param>
        /// <param name="purgeUpgradeableLockTimeout">Timeout when trying to acquire a upgradeable read lock during purging</param>
        public SecureEntryCollection(IDictionary<TKey, TValue> dictionary, IExpirationTimer expirationTimer, TimeSpan addWriteLockTimeout, TimeSpan addUpgradeableLockTimeout, TimeSpan purgeWriteLockTimeout, TimeSpan purgeUpgradeableLockTimeout)
        {
            // A null dictionary gets a plain Dictionary with the default key comparer.
            this.dictionary = dictionary ?? new Dictionary<TKey, TValue>();

            // A null timer gets the default one-minute timer. Ticks arrive on thread-pool threads
            // concurrently with callers, so all dictionary access goes through the lock.
            this.ExpirationTimer = expirationTimer ?? new ExpirationTimer();
            this.ExpirationTimer.Tick += this.ExpirationTimerTick;

            // Timeouts are not checked here. ReaderWriterLockSlim treats -1 ms as infinite and
            // throws ArgumentOutOfRangeException for other negatives only when a lock is
            // attempted.
            this.AddWriteLockTimeout = addWriteLockTimeout;
            this.AddUpgradeableLockTimeout = addUpgradeableLockTimeout;

            this.PurgeWriteLockTimeout = purgeWriteLockTimeout;
            this.PurgeUpgradeableLockTimeout = purgeUpgradeableLockTimeout;
        }

        /// <summary>
        /// Uses the default dictionary and default expiration timer
        /// </summary>
        public SecureEntryCollection()
            : this(null, null, DefaultAddWriteLockTimeout, DefaultAddUpgradeableLockTimeout, DefaultPurgeWriteLockTimeout, DefaultPurgeUpgradeableLockTimeout)
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SecureEntryCollection{TKey,TValue}"/> class.
        /// </summary>
        ~SecureEntryCollection()
        {
            this.Dispose(false);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets underlying ReaderWriterLock for derived classes to use if present
        /// </summary>
        protected virtual ReaderWriterLockSlim ReaderWriterLock
        {
            get
            {
                return this.readerWriterLock;
            }
        }

        /// <summary>
        /// Gets underlying dictionary for derived classes to use if present
        /// </summary>
        protected virtual IDictionary<TKey, TValue> Dictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        /// <summary>
        /// Gets or sets the metrics
        /// </summary>
        public ISecureEntryCollectionMetrics Metrics
        {
            get
            {
                return this.metrics;
            }

            set
            {
                // Null resets to the null metrics, so reporting never needs a null check.
                this.metrics = value ?? nullMetrics;
            }
        }
        
        /// <summary>
        /// Gets the number of entries, under a read lock.
        /// </summary>
        public virtual int Count 
        { 
            get
            {
                var count = 0;
                // This waits with no timeout, unlike Add and the purges. The lock allows no
                // recursion, so calling this while already holding it throws
                // LockRecursionException.
                this.ReaderWriterLock.EnterReadLock();
                try
                {
                    count = this.Dictionary.Count;
                }
                finally
                {
                    this.ReaderWriterLock.ExitReadLock();
                }

                return count;
            } 
        }

        /// <summary>
        ///  the expiration timer used for determining when to purge the collection
        /// </summary>
        public IExpirationTimer ExpirationTimer { get; set; }

        /// <summary>
        /// Gets the Timeout when trying to acquire a write lock during adding
        /// </summary>
        public TimeSpan AddWriteLockTimeout { get; private set; }

        /// <summary>
        /// The Timeout when trying to acquire a upgradeable read lock during adding
        /// </summary>
        public TimeSpan AddUpgradeableLockTimeout { get; private set; }

        /// <summary>
        /// The timeout when trying to acquire a write lock during purging
        /// </summary>
        public TimeSpan PurgeWriteLockTimeout { get; private set; }

        /// <summary>
        ///  The timeout when trying to acquire a upgradeable read lock during purging
        /// </summary>
        public TimeSpan PurgeUpgradeableLockTimeout { get; private set; }

        #endregion

        #region Public Indexers

        /// <summary>
        /// Gets the value by key, if it is not present the keynotfound exception will be thrown.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// the value requested
        /// </returns>
        public virtual TValue this[TKey key]
        {
            get
            {
                TValue result;
                this.ReaderWriterLock.EnterReadLock();
                try
                {
                    // A missing key throws KeyNotFoundException after the finally has released the
                    // lock.
                    result = this.Dictionary[key];
                }
                finally
                {
                    this.ReaderWriterLock.ExitReadLock();
                }
    
                return result;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add with a lock timeout on upgradeable read, don't want to check and be waiting
        /// for an write lock forever
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        public virtual void Add(TKey key, TValue value)
        {
            // Only one thread can hold the upgradeable lock, so Adds and purges are serialised
            // while plain readers continue. Each timeout applies separately, so with the defaults
            // a caller can wait up to 1 s + 1 s = 2 s before the TimeoutException.
            if (this.ReaderWriterLock.TryEnterUpgradeableReadLock(this.AddUpgradeableLockTimeout))
            {
                try
                {
                    if (this.ReaderWriterLock.TryEnterWriteLock(this.AddWriteLockTimeout))
                    {
                        int entryCount;
                        try
                        {
                            // A duplicate key throws ArgumentException from Dictionary.Add.
                            // Nothing is stored, and both finally blocks still release their
                            // locks.
                            this.Dictionary.Add(key, value);
                            // The count is taken while the write lock is held so the metric
                            // matches the state right after this add. Reporting happens after
                            // release.
                            entryCount = this.Dictionary.Count;
                        }
                        finally
                        {
                            this.ReaderWriterLock.ExitWriteLock();
                        }

                        this.Metrics.ReportEntryCount(entryCount);
                    }
                    else
                    {
                        // Nothing was added. The outer finally still releases the upgradeable lock
                        // before the exception leaves.
                        DataContainerLogger.FailedToAcquireWriteLock("Add");
                        throw new TimeoutException(
                            string.Format(DataContainerLocaliser.TimeoutAcquiringWriteLock, "Add"));
                    }
                }
                finally 
                {
                    this.ReaderWriterLock.ExitUpgradeableReadLock();
                }
            }
            else
            {
                DataContainerLogger.FailedToAcquireUpgradeableLock("Add");
                throw new TimeoutException(
                    string.Format(DataContainerLocaliser.FailedToUpgradeToWriteLock, "Add"));
            }
        }

        /// <summary>
        /// Find a object with the specified key.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// Set to indicate whether the key was resolved
        /// </returns>
        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            this.ReaderWriterLock.EnterReadLock();
            try
            {
                // On a miss, value is default(TValue).
                return this.Dictionary.TryGetValue(key, out value);
            }
            finally
            {
                this.ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Check to see if a particular Identifier exists
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// Set to indicate whether the key was resolved
        /// </returns>
        public virtual bool Contains(TKey key) 
        {
            this.ReaderWriterLock.EnterReadLock();
            try
            {
                return this.Dictionary.ContainsKey(key);
            }
            finally
            {
                this.ReaderWriterLock.ExitReadLock();
            }
        }

        /// <summary>
        /// This method performs the main work.
        /// </summary>
        public virtual void PurgeExpired()
        {
            // Don't purge if not needed. 
            // This will increase read locks but means that AddorUpdate is better on contention.
            if (!this.IsPurgeRequired())
            {
                return;
            }

            // Find purgable items and test our lock timeouts
            var ttlPurgedCount = 0;
            var ttlCount = 0;
            var ttlCountRemaining = 0;
            // Holding the upgradeable lock lets readers continue while the expired entries are
            // found. Only PurgeList blocks them, with the write lock. Entries can expire between
            // IsPurgeRequired and here.
            if (this.ReaderWriterLock.TryEnterUpgradeableReadLock(this.PurgeUpgradeableLockTimeout))
            {
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                try
                {
                    // The query is lazy, so Count() and ToList() each walk the dictionary and
                    // re-read Expired against the current time. ToList gives PurgeList a snapshot,
                    // since removing from the dictionary while enumerating it would throw
                    // InvalidOperationException.
                    var expiredList = from keyValuePair in this.Dictionary where keyValuePair.Value.Expired select keyValuePair;
                    ttlPurgedCount = expiredList.Count();
                    ttlCount = this.Dictionary.Count;
                    if (ttlPurgedCount > 0)
                    {
                        this.PurgeList(expiredList.ToList());
                    }

                    // If PurgeList timed out, nothing was removed and this equals ttlCount.
                    ttlCountRemaining = this.Dictionary.Count;
                }
                finally
                {
                    // Reporting runs in finally after the lock is released, so it also runs when
                    // an exception escapes, with counts still 0 if they were not yet set.
                    this.readerWriterLock.ExitUpgradeableReadLock();
                    stopwatch.Stop();

                    // Graphed Metrics
                    this.Metrics.ReportPurgeInfo(stopwatch.Elapsed, ttlPurgedCount, ttlCountRemaining);

                    // logged metrics
                    TraceHelper.Tracer.WriteInformation("Purging {0} from {1} items took {2}ms.", ttlPurgedCount, ttlCount, stopwatch.ElapsedMilliseconds);
                }
            }
            else
            {
                // A timed-out purge skips this round, and the next tick tries again.
                this.Metrics.ReportPurgeTimedOut();
                DataContainerLogger.FailedToAcquireUpgradeableLock("PurgeExpired");
            }
        }

        /// <summary>
        /// Purges all the items
        /// </summary>
        public virtual void PurgeAll()
        {
            // This goes straight to the write lock without the upgradeable step, so it waits for
            // all readers to leave. On timeout nothing is disposed and no exception reaches the
            // caller.
            if (this.ReaderWriterLock.TryEnterWriteLock(this.PurgeWriteLockTimeout))
            {
                try
                {
                    // This iterates through each entry clearing sensitive data (and cleanly disposing the object) as is 
                    // normal behaviour in .Net; 
                    //   mannaged objects should be disposed by their owners. 
                    //   It is then possible to Aquire more data in an easy to read fashion, just prior to a delete the SensitiveData can be cleaned then
                    foreach (var kvp in this.dictionary)
                    {
                        // Entries are disposed while still stored. If one Dispose throws, the
                        // later entries are not disposed, Clear is skipped, and the finally still
                        // releases the lock.
                        kvp.Value.Dispose();
                    }

                    // Having cleaned the entries we should *really* outright Dispose the dictionary but.
                    // .Net encourages you to use collection.clear, and expects you to wait for the garbage collector rather than being deterministic.
                    // .. The encapsulation in using a dictionary here doesn't really protect users from these issues.
                    this.dictionary.Clear();
                }
                finally
                {
                    this.readerWriterLock.ExitWriteLock();
                }
            }
            else
            {
                DataContainerLogger.FailedToAcquireWriteLock("PurgeAll");
            }
        }
        #endregion

        #region Implemented Interfaces

        #region IDisposable

        /// <summary>
        /// Disposes then resources associated with this object
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method is called by a public Dispose method, and also GC's the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (!this.disposed)
                    {
                        this.PurgeAll();
                        // The handler is unsubscribed before the timer is disposed, so no new tick
                        // starts a purge on this collection. A tick already in progress can still
                        // be running.
                        if (this.ExpirationTimer != null)
                        {
                            this.ExpirationTimer.Tick -= this.ExpirationTimerTick;
                            this.ExpirationTimer.Dispose();
                        }

                        // This disposes any entries added after the first pass.
                        this.PurgeAll();
                    }
                }
                finally
                {
                    // This is set in finally, so a throwing purge still makes later Dispose calls
                    // skip. The finalizer path never purges, and entries rely on their own
                    // finalizers.
                    this.disposed = true;
                }
            }
            
            this.ExpirationTimer = null;
        }
        #endregion
        #endregion
        
        #region Methods

        /// <summary>
        /// The expiration timer has fired, purge the registry
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        private void ExpirationTimerTick(object sender, EventArgs e)
        {
            // This runs on the timer's thread-pool thread, where an exception escaping
            // PurgeExpired is unhandled and ends the process.
            this.PurgeExpired();
        }

        /// <summary>
        /// Performs the purge based on the Enumerator
        /// </summary>
        /// <param name="expiredList">
        /// The expired List.
        /// </param>
        private void PurgeList(List<KeyValuePair<TKey, TValue>> expiredList)
        {
            // SecureEntries should clean-out their sensitive data when they are disposed
            // Finalizers are there as a belt and braces type of event, but this also allows a managed object to be abandoned without a dispose
            if (this.ReaderWriterLock.TryEnterWriteLock(this.PurgeWriteLockTimeout))
            {
                try
                {
                    // The caller holds the upgradeable lock, so no other writer can have changed
                    // the dictionary since the list was built. If an entry's Dispose throws, that
                    // entry is already removed, the rest stay stored and undisposed, and the lock
                    // is still released.
                    foreach (var item in expiredList)
                    {
                        this.Dictionary.Remove(item.Key);
                        item.Value.Dispose();
                    }
                }
                finally
                {
                    this.ReaderWriterLock.ExitWriteLock();
                }
            }
            else
            {
                // Nothing was removed, so expired entries remain until a later tick.
                this.Metrics.ReportPurgeTimedOut();
                DataContainerLogger.FailedToAcquireWriteLock("PurgeList");
            }
        }

        /// <summary>
        /// determines, purge is required, and reports relevant metrics
        /// </summary>
        /// <returns>Whether purging is required</returns>
        private bool IsPurgeRequired()
        {
            // This waits with no timeout behind any held write lock. It walks every entry, not
            // just up to the first expired one, to report the highest GC generation among expired
            // entries, or 0 if none expired.
            this.ReaderWriterLock.EnterReadLock();
            try
            {
                // determine scavenging parameters.
                var purgeRequired = false;
                var ttlGenResult = 0;
                foreach (var entry in this.dictionary.Values)
                {
                    if (entry.Expired)
                    {
                        purgeRequired = true;

                        // go down the list keeping the largest gen count.
                        var ttlCurrentGenResult = GC.GetGeneration(entry);
                        if (ttlCurrentGenResult > ttlGenResult)
                        {
                            ttlGenResult = ttlCurrentGenResult;
                        }
                    }
                }

                this.Metrics.ReportPurgeGCData(ttlGenResult);
                return purgeRequired;
            }
            finally
            {
                this.ReaderWriterLock.ExitReadLock();
            }
        }
        #endregion
    }
}
