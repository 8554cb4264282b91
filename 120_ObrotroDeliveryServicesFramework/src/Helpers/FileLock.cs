using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Obrotro.DeliveryServices.Framework.FileBased.Helpers
{
    /// <summary>
    /// Locks a whole stream for its lifetime. Dispose unlocks the same range that was locked.
    /// </summary>
    public class FileLock : IDisposable
    {
        private readonly FileStream file;
        /// <summary>
        /// The locked length is kept, because Unlock must match the exact range even if the file
        /// grows later.
        /// </summary>
        private readonly long length;
        private const int DefaultTimeoutMs = 5000;
        private const int DefaultRetryMs = 100;
        private const int MinimumTimePeriodMs = 10;

        /// <summary>
        /// Create a new FileLock instance
        /// </summary>
        /// <param name="file">The file to lock.</param>
        public FileLock(FileStream file)
        {
            this.file = file;
            // Throws IOException if another process holds an overlapping lock. GetFileLock retries
            // on that.
            file.Lock( 0, file.Length );
            length = file.Length;
        }

        public void Dispose()
        {
            if( file != null )
            {
                file.Unlock( 0, length );
            }
        }

        /// <summary>
        /// Create new FileLock on the specified file, waiting for timeout if necessary (using default timeout and retry time)
        /// </summary>
        public static FileLock GetFileLock( FileStream file )
        {
            return GetFileLock( file, DefaultTimeoutMs, DefaultRetryMs );
        }

        /// <summary>
        /// Create new FileLock on the specified file, waiting for timeout if necessary (using default retry time)
        /// </summary>
        public static FileLock GetFileLock( FileStream file, int timeoutMs )
        {
            return GetFileLock( file, timeoutMs, DefaultRetryMs );
        }

        /// <summary>
        /// Create new file lock on the specified file, waiting for timeout if necessary (using see retryTimeMs between
        /// retries)
        /// </summary>
        public static FileLock GetFileLock( FileStream file, int timeoutMs, int retryTimeMs )
        {
            if( file == null ) throw new ArgumentNullException( "file" );
            // Both the timeout and the retry interval must exceed 10 ms, and the interval may not
            // exceed the timeout.
            if( timeoutMs <= MinimumTimePeriodMs ) throw new ArgumentOutOfRangeException( "timeoutMs" );
            if( retryTimeMs <= MinimumTimePeriodMs || retryTimeMs > timeoutMs ) throw new ArgumentOutOfRangeException( "retryTimeMs" );

            Exception lockException = null;

            // The number of retries after the first try. Example: 5000/100 gives 50, so there are
            // 51 tries and up to 5 s of sleeping.
            int retryCount = Math.Max(timeoutMs/retryTimeMs, 0);

            Trace.WriteLine( "Try and get lock on file '" + file.Name + "' count=" + retryCount );

            // The first attempt happens at once, with a sleep only before each retry.
            for( int retry = 0; retry <= retryCount; retry++ )
            {
                if( retry > 0 )
                {
                    Thread.Sleep(retryTimeMs);
                }

                try
                {
                    var fileLock = new FileLock(file);
                    return fileLock;
                }
                catch( IOException ex )
                {
                    Trace.WriteLine( string.Format( "Failed to get lock on file '{0}': {1}", file.Name, ex ) );
                    lockException = ex;
                }
            }

            // The last IOException is rethrown, so the caller sees the real cause of the lock
            // failure.
            throw lockException ?? new Exception("Failed to obtain lock on file: " + file.Name);
        }
    }
}
