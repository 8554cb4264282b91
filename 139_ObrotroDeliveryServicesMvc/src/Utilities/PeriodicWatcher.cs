using System;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    /// <summary>
    /// Periodically regenerates a value. Ensures that value generation is threadsafe. Each time the timeout is hit
    /// the value will be regenerated using the supplied valueGenerator.
    /// </summary>
    /// <typeparam name="T">The type of value to periodically re-generate</typeparam>
    public class PeriodicWatcher<T> where T : class
    {
        private readonly TimeSpan updatePeriod;
        private readonly Func<T> valueGenerator;
        private T cachedValue;
        private long lastUpdatedAsFileTime;
        /// <summary>
        /// Guards only regeneration; readers never wait on it.
        /// </summary>
        private readonly object valueGeneratorLock = new object();

        private DateTime LastUpdated
        {
            get { return DateTime.FromFileTimeUtc(Interlocked.Read(ref lastUpdatedAsFileTime)); }
            set { Interlocked.Exchange(ref lastUpdatedAsFileTime, value.ToFileTimeUtc()); }
        }

        private T CachedValue
        {
            get { return cachedValue; }
            set { Interlocked.Exchange(ref cachedValue, value); }
        }

        /// <summary>
        /// Initialises a new instance of PeriodicWatcher.
        /// 
        /// This class caches the value produced by a <see cref="T:System.Func"/> and regenerates it once the update period has elapsed.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown where a valueGenerator is not provided</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown where the time period is 0 or less</exception>
        /// <param name="valueGenerator">A generator that produces the instance of T</param>
        /// <param name="updatePeriod">The amount of time between regenerating the content of the value</param>
        public PeriodicWatcher(Func<T> valueGenerator, TimeSpan updatePeriod)
        {
            if (valueGenerator == null) {
                throw new ArgumentNullException("valueGenerator");
            }

            if (updatePeriod.TotalMilliseconds <= 0) {
                throw new ArgumentOutOfRangeException("updatePeriod");
            }

            this.updatePeriod = updatePeriod;
            this.valueGenerator = valueGenerator;
            LastUpdated = SystemTime.Now;
            // The generator runs synchronously in the constructor, so its exceptions surface to
            // whoever builds the watcher.
            CachedValue = valueGenerator.Invoke();
        }

        /// <summary>
        /// The value to regenerate
        /// </summary>
        public T Value
        {
            get
            {
                var timespan = SystemTime.Now - LastUpdated;
                // Within the period the cached value is returned with no locking.
                if (timespan <= updatePeriod) {
                    return CachedValue;
                }

                // Create a lock with a timeout of 0 ms. Will not wait, just check if a refresh is needed and that it isn't already being done
                if (Monitor.TryEnter(valueGeneratorLock)) {
                    try {
                        //mark time BEFORE we refresh data (e.g. license!)
                        var now = SystemTime.Now;
                        // If the generator throws, LastUpdated is not moved and the next caller
                        // after the period tries again.
                        CachedValue = valueGenerator.Invoke();
                        LastUpdated = now;
                    }
                    finally {
                        Monitor.Exit(valueGeneratorLock);
                    }
                }

                return CachedValue;
            }
        }
    }
}
