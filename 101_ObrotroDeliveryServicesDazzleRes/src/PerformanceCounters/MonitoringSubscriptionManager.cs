/*
 * Wraps another ISubscriptionsManager and times every member for performance counters. Each member
 * opens an AverageRateTotalCounterStopWatch for its counter in CounterConstants.Category inside a
 * using block, forwards the call to Manager, and has the stopwatch disposed on return or on
 * exception; arguments, results and exceptions pass through unchanged. Because it implements the
 * same interface, it can take the wrapped manager's place wherever one is expected. The wrapped
 * manager is fixed in the constructor and is disposed along with this object.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters
{
    public class MonitoringSubscriptionManager : ISubscriptionsManager
    {
        public MonitoringSubscriptionManager(ISubscriptionsManager manager)
        {
            // Failing here keeps every later forward from hitting a null Manager.
            if (manager == null)
                throw new ArgumentNullException("manager");
            Manager = manager;
        }

        #region ISubscriptionsManager Members

        /// <summary>
        /// Set only by the constructor; the private setter keeps it from changing afterwards.
        /// </summary>
        public ISubscriptionsManager Manager { get; private set; }

        public bool Enabled
        {
            get
            {
                // Even reading Enabled is counted, under its own counter name.
                using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterEnabled, true))
                    return Manager.Enabled;
            }
        }

        public void Dispose()
        {
            // Disposing the wrapper disposes the wrapped manager as well, inside its own timing
            // block.
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterDispose, true))
                Manager.Dispose();
        }

        public void SaveChanges()
        {
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterSaveChanges, true))
                Manager.SaveChanges();
        }

        public List<SubscriptionInfo> GetSubscriptions(string userName)
        {
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterGetSubscriptions, true))
            {
                // The return value is computed before the using block ends, so the stopwatch is
                // disposed only after the inner call has finished.
                return Manager.GetSubscriptions(userName);
            }
        }

        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // Same counter as the user-name overload, so its figures combine both kinds of lookup.
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterGetSubscriptions, true))
            {
                return Manager.GetSubscriptions(subscriptionIds);
            }
        }

        public SubscriptionInfo GetSubscription(string userName, string resourceId)
        {
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterGetSubscription, true))
            {
                return Manager.GetSubscription(userName, resourceId);
            }
        }

        public SubscriptionInfo AddSubscription(string userName, string resourceId, string status, SubscriptionProperties properties)
        {
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterAddSubscriptions, true))
            {
                return Manager.AddSubscription(userName, resourceId, status, properties);
            }
        }

        public OperationResult RemoveSubscription(string userName, string resourceId)
        {
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterRemoveSubscriptions, true))
            {
                return Manager.RemoveSubscription(userName, resourceId);
            }
        }

        public OperationResult UpdateSubscription(string userName, string resourceId, SubscriptionUpdateData updateData)
        {
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterUpdateSubscription, true))
            {
                return Manager.UpdateSubscription(userName, resourceId, updateData);
            }
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            // Shares CounterUpdateSubscription with the user and resource overload.
            using (new AverageRateTotalCounterStopWatch(CounterConstants.Category, CounterConstants.CounterUpdateSubscription, true))
            {
                return Manager.UpdateSubscription(subscriptionId, updateData);
            }
        }

        #endregion
    }
}
