/*
 * Changes a service host's description behaviours in place. Each method looks up the behaviour of
 * its type in host.Description.Behaviors and adds a new one only when none is there. It then sets
 * just the values it was given, so an existing behaviour keeps its other settings.
 */
using System.ServiceModel;
using System.ServiceModel.Description;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Helpers
{
    /// <summary>
    /// Sets a service host's throttling and fault detail behaviours.
    /// </summary>
    public static class ServiceHostExtensions
    {
        /// <summary>
        /// Replaces the host's throttling with the given limits; null settings leave it unchanged,
        /// and an unset limit keeps WCF's own.
        /// </summary>
        public static void ApplyThrottling(this ServiceHostBase host, ThrottlingSettings throttlingSettings)
        {
            if (throttlingSettings == null)
            {
                return;
            }

            // Reusing the host's existing ServiceThrottlingBehavior keeps limits set elsewhere.
            // The behaviour collection is keyed by type, so adding a second one would throw.
            var throttle = host.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            if (throttle == null)
            {
                throttle = new ServiceThrottlingBehavior();
                host.Description.Behaviors.Add(throttle);
            }

            // Limits are copied one at a time: settings with only MaxConcurrentCalls = 16 set
            // calls to 16 and leave instances and sessions as they were.
            if (throttlingSettings.MaxConcurrentCalls.HasValue)
            {
                throttle.MaxConcurrentCalls = throttlingSettings.MaxConcurrentCalls.Value;
            }

            if (throttlingSettings.MaxConcurrentInstances.HasValue)
            {
                throttle.MaxConcurrentInstances = throttlingSettings.MaxConcurrentInstances.Value;
            }

            if (throttlingSettings.MaxConcurrentSessions.HasValue)
            {
                throttle.MaxConcurrentSessions = throttlingSettings.MaxConcurrentSessions.Value;
            }
        }

        /// <summary>
        /// Sets the flag either way, so passing false also clears a true set earlier by
        /// configuration or code.
        /// </summary>
        public static void IncludeExceptionDetailInFaults(this ServiceHostBase host, bool include)
        {
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                debug = new ServiceDebugBehavior();
                host.Description.Behaviors.Add(debug);
            }

            debug.IncludeExceptionDetailInFaults = include;
        }
    }
}
