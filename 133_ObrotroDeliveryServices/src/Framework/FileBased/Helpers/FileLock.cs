using System;
using System.IO;
using System.Threading;

namespace Obrotro.DeliveryServices.Framework.FileBased.Helpers
{
    /// <summary>
    /// The .NET implementation of exclusive file locks seems to have a race condition.
    /// Since these files will potentially be accessed by multiple processes at the same 
    /// time, I have implemented a new locking class based on the Win32 implementation
    /// for locking files.  The issue with the .NET implementation seems to be in the
    /// class FileStream, so I have implemented a container for a file stream with the 
    /// same semantics as the default implementation in .NET, just with an accurate lock.
    /// </summary>
    public class FileLock : IDisposable
    {
        /// <summary>
        /// The defaults allow about 5 s of waiting: 5000 / 100 gives 50 retries after the first
        /// attempt.
        /// </summary>
        private const int DefaultTimeoutMs = 5000;
        private const int DefaultRetryMs = 100;
        /// <summary>
        /// The timeout and the retry period must both be strictly above this value.
        /// </summary>
        private const int MinimumTimePeriodMs = 10;

        private readonly FileStream file;
        /// <summary>
        /// The length is stored so Dispose unlocks exactly the range that was locked, even if the
        /// file has grown since.
        /// </summary>
        private readonly long length;

        /// <summary>
        /// Base constructor.  Takes in the file that we will lock
        /// in the construction of this object.  It is up to the developer
        /// to remember to call the Dispose method of this class to unlock
        /// the file.
        /// </summary>
        /// <param name="file">The file stream object that should be locked in
        /// the operating system.  </param>
        public FileLock(FileStream file)
        {
            this.file = file;
            // The lock covers bytes 0 to Length at the time of locking. Data appended later lies
            // outside the locked range. An empty file locks a zero-length range.
            file.Lock(0, file.Length);
            this.length = file.Length;
        }

        /// <summary>
        /// Destroys this object, and removes any locks.
        /// </summary>
        public void Dispose()
        {
            // Dispose does not close or dispose the stream. The caller still owns the stream and
            // must close it after releasing the lock.
            if (file != null)
            {
                file.Unlock(0, length);
            }
        }


        /// <summary>
        /// Attempts to create a lock on the passed in file.  Returns
        /// a FileLock object if successful, throws an error if something
        /// happens.  Uses default time out values.
        /// </summary>
        /// <param name="file">The file stream object that will be locked.</param>
        /// <returns>On success, a FileLock object that will unlock the file
        /// when disposed.</returns>
        public static FileLock GetFileLock(FileStream file)
        {
            return GetFileLock(file, DefaultTimeoutMs, DefaultRetryMs);
        }

        /// <summary>
        /// Attempts to create a lock on the passed in file.  Returns
        /// a FileLock object if successful, throws an error if something
        /// happens.  Allows the caller to specify a time out, but uses
        /// the default retry period.
        /// </summary>
        /// <param name="file">The file stream object that will be locked.</param>
        /// <param name="timeoutMs">The total amount of time in milliseconds to
        /// retry obtaining a lock on the file.</param>
        /// <returns>On success, a FileLock object that will unlock the file
        /// when disposed.</returns>
        public static FileLock GetFileLock(FileStream file, int timeoutMs)
        {
            return GetFileLock(file, timeoutMs, DefaultRetryMs);
        }

        /// <summary>
        /// Attempts to create a lock on the passed in file.  Returns
        /// a FileLock object if successful, throws an error if something
        /// happens.  Allows the caller to specify a time out and retry period.
        /// </summary>
        /// <param name="file">The file stream object that will be locked.</param>
        /// <param name="timeoutMs">The total amount of time in milliseconds to
        /// retry obtaining a lock on the file.</param>
        /// <param name="retryTimeMs">The amount of time in milliseconds to wait
        /// before retrying obtaining a lock on the file.</param>
        /// <returns>On success, a FileLock object that will unlock the file
        /// when disposed.</returns>
        public static FileLock GetFileLock(FileStream file, int timeoutMs, int retryTimeMs)
        {
            Exception ex = null;

            if (null == file)
            {
                throw new ArgumentNullException("file");
            }

            if (timeoutMs <= MinimumTimePeriodMs)
            {
                throw new ArgumentOutOfRangeException("timeoutMs");
            }

            if (retryTimeMs <= MinimumTimePeriodMs || retryTimeMs > timeoutMs)
            {
                throw new ArgumentOutOfRangeException("retryTimeMs");
            }

            // Integer division drops any remainder. For example, a 250 ms timeout with a 100 ms
            // retry gives 2 retries, 3 attempts in total, and sleeps of about 200 ms.
            int retries = Math.Max(timeoutMs / retryTimeMs, 0);

            for (int i = 0; i <= retries; ++i)
            {
                // Only attempts after the first one wait, so an uncontended lock is taken at once.
                if (i > 0)
                {
                    Thread.Sleep(retryTimeMs);
                }

                try
                {
                    return new FileLock(file);
                }
                catch (IOException _e)
                {
                    ex = _e;
                }
            }

            // Rethrows the last IOException, so its stack trace is reset. The fallback exception
            // cannot normally be reached, because the loop always runs at least once.
            throw ex ?? new Exception("Failed to obtain lock on file: " + file.Name);
        }
    }
}
