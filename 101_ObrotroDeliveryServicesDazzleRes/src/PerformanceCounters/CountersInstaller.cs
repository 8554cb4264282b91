/*
 * Creates the subscription performance counter category at install time. RunInstaller(true) lets
 * installer tools find the class; the constructor builds one PerformanceCounterInstaller, adds the
 * counter creation data returned for each operation name, and registers it in Installers.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters
{
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            // SingleInstance: one set of counters for the machine, with no named instances.
            var categoryInstaller = new PerformanceCounterInstaller
            {
                CategoryName = CounterConstants.Category,
                CategoryHelp = CounterConstants.Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // Every name MonitoringSubscriptionManager writes to must be listed here, or this
            // installer will not create that counter.
            var counterNames = new[]
            {
                PerformanceCounters.CounterConstants.CounterDispose, 
                PerformanceCounters.CounterConstants.CounterEnabled, 
                PerformanceCounters.CounterConstants.CounterSaveChanges, 
                PerformanceCounters.CounterConstants.CounterGetSubscriptions, 
                PerformanceCounters.CounterConstants.CounterGetSubscription, 
                PerformanceCounters.CounterConstants.CounterAddSubscriptions, 
                PerformanceCounters.CounterConstants.CounterRemoveSubscriptions, 
                PerformanceCounters.CounterConstants.CounterUpdateSubscription, 
            };

            foreach (var counterName in counterNames)
            {
                // AddRange because the helper returns a collection of creation data for each name,
                // added in one call.
                categoryInstaller.Counters.AddRange(AverageRateTotalCounterStopWatch.CreateCounterCreationData(counterName));
            }

            Installers.Add(categoryInstaller);
        }
    }
}
