/*
 * Holds a fixed, non-empty list of services, the selector type to hand out and a timed set of
 * services marked as failed. Selectors created here query isFailed and record failures through
 * markFailed, all sharing this one failed set. allServicesDown passes the shorter all-failed
 * duration to the failed set's ReduceTimeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;

namespace com.obrotro.wing.util.serviceselector
{
    public class ServicePool<TService> where TService : class
    {
        internal System.Collections.ObjectModel.ReadOnlyCollection<TService> AllServices { get; private set; } 
        private readonly ServiceSelectorType type;
        private readonly TimeSpan bypassDuration;
        private readonly Obrotro.DeliveryServices.CoreUtilities.TimedSet<TService> failedServices;
        private readonly TimeSpan allFailedBypassDuration;

        private static readonly Tracer tracer = Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper.Tracer;
        private static readonly TimeSpan DefaultRetryDelayWhenAllServersDown = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan DefaultBypassDuration = TimeSpan.FromHours(1);
        
        public ServicePool(ServiceSelectorType type, IEnumerable<TService> services, TimeSpan? bypassDuration=null, TimeSpan? allFailedBypassDuration=null)
        {
            if(services == null)
                throw new ArgumentNullException("services");
            // ToList copies the sequence once, so it is enumerated a single time and later changes
            // to the caller's collection do not reach AllServices.
            var serviceList = services.ToList();

            // An empty sequence or one containing null is rejected with
            // ArgumentOutOfRangeException; a null sequence is rejected with ArgumentNullException.
            if(serviceList.Count == 0 || serviceList.Any(IsNull))
                throw new ArgumentOutOfRangeException("services");

            AllServices = new System.Collections.ObjectModel.ReadOnlyCollection<TService>(serviceList);
            // Without arguments, the failed-set duration is one hour and the all-failed duration
            // is ten seconds.
            this.bypassDuration = bypassDuration ?? DefaultBypassDuration;
            this.allFailedBypassDuration = allFailedBypassDuration ?? DefaultRetryDelayWhenAllServersDown;
            failedServices = new Obrotro.DeliveryServices.CoreUtilities.TimedSet<TService>(this.bypassDuration);
            
            this.type = type;
            tracer.WriteInformation("Creating service pool Service:{0} LoadBalancing:{1} Bypass:{2} AllFailedBypass:{3}", typeof(TService), type, this.bypassDuration, this.allFailedBypassDuration);
        }

        /// <summary>
        /// Each call returns a new selector over this same pool; an unrecognised type throws
        /// ArgumentException.
        /// </summary>
        public ServiceSelector<TService> getServiceSelector() {
            switch (type) {
                case ServiceSelectorType.LoadBalancer:
                    return new LoadBalancingServiceSelector<TService>(this);
                case ServiceSelectorType.Failover:
                    return new FailoverServiceSelector<TService>(this);
                default:
                    throw new ArgumentException("Invalid ServiceSelectorType");
            }

        }

        internal bool isFailed(TService service) {
            return failedServices.Contains(service);
        }

        internal void markFailed(TService service) {
            failedServices.Add(service);
        }

        internal void allServicesDown() {
            failedServices.ReduceTimeout(allFailedBypassDuration);
        }

        /// <summary>
        /// Generic null test, passed as a method group to Any in the constructor.
        /// </summary>
        private static bool IsNull<T>(T value) where T : class
        {
            return (value == null);
        }
    }
}
