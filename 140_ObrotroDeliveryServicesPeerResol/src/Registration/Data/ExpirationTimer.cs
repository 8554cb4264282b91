/*
 * Raises Tick periodically on a thread-pool thread driven by a System.Threading.Timer, until
 * Dispose stops the timer.
 */
using System;
using System.Threading;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data
{
    //
    // ExpirationTimer - provides a timer for deletion of expired registrations
    //
    public class ExpirationTimer
    {
        private readonly Timer purgeTimer;
        private bool disposed;

        public ExpirationTimer(TimeSpan interval)
        {
            disposed = false;
            // Due time and period are both interval, so the first Tick comes one full interval
            // after construction, then every interval.
            purgeTimer = new Timer(PurgeTimer, null, interval, interval);
        }

        ~ExpirationTimer()
        {
            // Passes false, so the finalizer leaves the Timer object alone rather than disposing
            // it.
            Dispose(false);
        }

        public event EventHandler Tick;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call finds disposed already true and does nothing.
            if (disposing && !disposed)
            {
                try
                {
                    if (purgeTimer != null)
                    {
                        purgeTimer.Dispose();
                    }
                }
                finally
                {
                    disposed = true;
                }
            }
        }

        private void PurgeTimer(object state)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            var tick = Tick;
            if (tick != null)
            {
                tick(this, EventArgs.Empty);
            }
        }
    }
}
