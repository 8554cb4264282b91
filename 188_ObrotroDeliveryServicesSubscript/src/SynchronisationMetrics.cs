/*
 * Reports the state of a subscription synchronisation run through three performance counters in
 * the shared category. Construction resets all three to zero. Start marks a run as in progress and
 * Stop clears that mark, while the caller sets the found and synchronised counts directly. Dispose
 * releases the counters and nulls them, so no other member should be called afterwards.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    public class SynchronisationMetrics : IDisposable
    {
        private readonly Stopwatch stopwatch = new Stopwatch();
        private Int64ItemsCounter synchroniseInProgressCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.SubscriptionsSynchronisingCounter);
        private Int64ItemsCounter synchronisedCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.SubscriptionsSynchronisedCounter);
        private Int64ItemsCounter subsFoundCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.SubscriptionsFoundCounter);

        public SynchronisationMetrics()
        {
            synchroniseInProgressCounter.SetValue(0);
            synchronisedCounter.SetValue(0);
            subsFoundCounter.SetValue(0);
        }

        public void Start()
        {
            synchroniseInProgressCounter.SetValue(0);
            // The in-progress counter holds 50 while a run is under way and 0 otherwise, so
            // readers can tell active runs from idle time.
            synchroniseInProgressCounter.SetValue(50);
            stopwatch.Start();
        }

        public void Stop()
        {
            synchroniseInProgressCounter.SetValue(0);
            stopwatch.Stop(); 
        }

        /// <summary>
        /// This overwrites rather than adds, so callers pass the full count, for example 120 once
        /// 120 subscriptions have been found.
        /// </summary>
        public void UpdateSubscriptionsFound(long subscriptionCount)
        {
            subsFoundCounter.SetValue(subscriptionCount);
        }

        public void UpdateSubscriptionsSynchronised(long subscriptionCount)
        {
            synchronisedCounter.SetValue(subscriptionCount);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Each field is nulled after disposal, so a second Dispose call skips counters that
            // are already released.
            if (synchroniseInProgressCounter != null)
            {
                synchroniseInProgressCounter.Dispose();
                synchroniseInProgressCounter = null;
            }

            if (synchronisedCounter != null)
            {
                synchronisedCounter.Dispose();
                synchronisedCounter = null;
            }

            if (subsFoundCounter != null)
            {
                subsFoundCounter.Dispose();
                subsFoundCounter = null;
            }
        }

        #endregion
    }
}
