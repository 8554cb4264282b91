using System;
using System.Threading;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// Timer that raises the Tick event at a fixed interval.
    /// When disposed does not require thread synchronisation
    /// </summary>
    public class ExpirationTimer : IExpirationTimer, IDisposable
    {
        #region Constants and Fields

        /// <summary>
        /// Default Tick Interval
        /// </summary>
        private const int DEFAULT_TICK_INTERVAL = 60000;

        /// <summary>
        ///The PurgeTimer.
        /// </summary>
        private readonly Timer purgeTimer;

        /// <summary>
        /// Defines whether dispose() has been called
        /// </summary>
        private bool disposed;

        #endregion
        
        #region Events

        /// <summary>
        ///  The event that is fired when the timer is tick.
        /// </summary>
        public event EventHandler Tick;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirationTimer"/> class.
        /// </summary>
        public ExpirationTimer()
            : this(DEFAULT_TICK_INTERVAL)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpirationTimer"/> class.
        /// </summary>
        /// <param name="interval">
        /// The interval in msec
        /// </param>
        public ExpirationTimer(int interval)
        {
            // The callback runs on a thread-pool thread, first after one interval and then every
            // interval ms (the default 60000 is one minute). Ticks can overlap if a handler runs
            // longer than the interval.
            this.purgeTimer = new Timer(this.PurgeTimer, null, interval, interval);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ExpirationTimer"/> class. 
        /// </summary>
        ~ExpirationTimer()
        {
            this.Dispose(false);
        }

        #endregion

        #region Implemented Interfaces

        #region IDisposable

        /// <summary>
        ///   Disposes then resources associated with this object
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
            // The finalizer path leaves the Timer alone, because it is a managed object with its
            // own finalization. Only an explicit Dispose stops the ticks.
            if (disposing && !this.disposed)
            {
                try
                {
                    if (this.purgeTimer != null)
                    {
                        this.purgeTimer.Dispose();
                    }
                }
                finally
                {
                    // This is set in finally, so a throwing Timer.Dispose still marks this object
                    // disposed and a second call skips.
                    this.disposed = true;
                }
            }
        }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        ///  PurgeTimer for managing purging the container.
        /// </summary>
        /// <param name="state">
        /// state.
        /// </param>
        private void PurgeTimer(object state)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot make the call hit null.
            var handler = this.Tick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
