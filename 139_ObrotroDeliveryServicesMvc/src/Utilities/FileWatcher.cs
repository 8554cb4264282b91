using System;
using System.IO;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Mvc.Utilities
{
    /// <summary>
    /// Reads or writes file contents and ensures content access is threadsafe. Design is favoured over "TextReader" for the extra
    /// threadsafe support, where monitoring of changes to a file are required but must be threadsafe without locks.
    /// The last read file time is cached and compared periodically, based on an update interval to ensure that file changes are detected.
    /// </summary>
    /// <typeparam name="T">The type of value that can be read from a file</typeparam>
    public class FileWatcher<T> where T : class
    {
        private readonly TimeSpan updatePeriod;
        private readonly string path;
        private readonly Func<string, T> valueGenerator;
        private T cachedValue;
        /// <summary>
        /// Stored as a file-time long so Interlocked can read and write it atomically; a DateTime
        /// could tear.
        /// </summary>
        private long lastUpdatedAsFileTime;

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
        /// Initialises a new instance of FileWatcher.
        /// 
        /// This class watches the last updated time of a file and caches the file's content each time it is modified. The content is processed by a
        /// <see cref="T:System.Func"/>. 
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown where path is null or empty or a valueGenerator is not provided</exception>
        /// <exception cref="ArgumentException">Thrown where the path specifies a directory</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown where the time period is 0 or less</exception>
        /// <param name="path">The path to the file to read and return as an instance of T</param>
        /// <param name="valueGenerator">A generator to convert file content to an instance of T</param>
        /// <param name="updatePeriod">The amount of time to cache the watched item</param>
        public FileWatcher(string path, Func<string, T> valueGenerator, TimeSpan updatePeriod)
        {
            if (string.IsNullOrEmpty(path)) {
                throw new ArgumentNullException("path");
            }

            // A path that does not exist yet is accepted; only an existing directory is rejected.
            if (Directory.Exists(path)) {
                throw new ArgumentException(String.Format("FileWatcher cannot watch a directory: '{0}'", path), "path");
            }

            if (valueGenerator == null) {
                throw new ArgumentNullException("valueGenerator");
            }

            if (updatePeriod.TotalMilliseconds <= 0) {
                throw new ArgumentOutOfRangeException("updatePeriod");
            }

            this.path = path;
            this.updatePeriod = updatePeriod;
            this.valueGenerator = valueGenerator;
            // The start time is recorded before the first read, so the first check after the
            // period compares write times against this moment.
            LastUpdated = SystemTime.Now;

            // The file is read once up front; if it is missing the cached value starts as null.
            CachedValue = GetLatestValue();
        }

        /// <summary>
        /// The value read from the file
        /// </summary>
        public T Value
        {
            get
            {
                DateTime now = SystemTime.Now;
                DateTime lastUpdated = LastUpdated;
                // Inside the period the cached value is returned without touching the disk, e.g.
                // with a 30 s period a second read 10 s later costs nothing.
                if (now - lastUpdated <= updatePeriod) {
                    return CachedValue;
                }

                // In the event that another non-expired thread is currently caching a larger file, we do not need to use locking as long as we do not write the cached files within the same threads

                bool cachedValueExists = cachedValue != null;
                // No lock is taken, so two expired callers may both read the file; each publishes
                // a whole value atomically and the last one wins.
                bool fileExists = File.Exists(path);

                if (!fileExists) {
                    // If there is no file and we are caching that the file existed, we need to drop the cached result
                    if (cachedValueExists) {
                        // A deleted file clears the cache, so Value returns null until the file
                        // returns.
                        CachedValue = default(T);
                    }
                }
                else if (!cachedValueExists || FileHasChangedSince(lastUpdated)) {
                    // We are now ready to read and generate a new value, either first time read or we have updated it
                    CachedValue = GetLatestValue();
                }

                // We have (re-)checked the file exists - update the timeout
                LastUpdated = now;
                // LastUpdated is moved forward even when nothing was reloaded, restarting the full
                // quiet period.
                return CachedValue;
            }
        }

        private bool FileHasChangedSince(DateTime time)
        {
            try {
                DateTime lastWriteTime = File.GetLastWriteTimeUtc(path);
                // Greater-or-equal treats a write at exactly the last check time as a change,
                // erring toward reloading.
                return lastWriteTime >= time;
            }
            catch (IOException ex) {
                TraceHelper.Tracer.WriteInformation("Failed to get last modified time for file '{0}' {1}", path, ex);
                // A failure to read the timestamp keeps the cached value instead of dropping it.
                return false; // Assume that the file has not changed
            }
        }

        private T GetLatestValue()
        {
            // The generator receives the path, not the content; it is only called when the file
            // exists at this moment.
            return File.Exists(path) ? valueGenerator.Invoke(path) : default(T);

        }
    }
}
