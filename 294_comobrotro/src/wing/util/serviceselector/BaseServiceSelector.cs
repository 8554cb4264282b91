using System;
using System.Collections.Generic;

namespace com.obrotro.wing.util.serviceselector
{
    /// <summary>
    /// Base class of all the Service selector implementation.
    /// Not to be derived direclty by developers.
    /// </summary>
    /// <typeparam name="TService">Service type like http proxy, STA, services</typeparam>
    public abstract class BaseServiceSelector<TService> : ServiceSelector<TService> where TService:class
    {
        /// <summary>
        /// properties
        /// </summary>
        protected ServicePool<TService> pool;
        protected TService selectedService;

        /// <summary>
        /// STA retries on same STA
        /// http proxy - never evaluate
        /// service - retry on the same service or move to next.. defined in Service attributes
        /// </summary>
        private HashSet<TService> triedServices;

        /// <summary>
        /// Guards triedServices; selectedService and pool are not protected by it.
        /// </summary>
        Object triedServicesLock = new Object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pool"></param>
        protected BaseServiceSelector(ServicePool<TService> pool)
        {
            selectedService = default(TService);
            triedServices = new HashSet<TService>();
            this.pool = pool;
        }

        /// <summary>
        /// To be implemented by child classes. Logic to get the next service.
        /// STA -- load balancing logic
        /// HTTP Proxy -- first in first out.
        /// Service -- primary/secondary
        /// </summary>
        /// <returns></returns>
        protected abstract TService getNextService();

        /// <summary>
        /// Returns the selected service, if selected service is null or marked as failed (or tried),
        /// then it will get the next service.
        /// </summary>
        /// <returns></returns>
        public TService getService()
        {
            return getService(true);
        }


        public TService getService(bool reduceBypassDuration)
        {
            // Reselects when the current service has failed or been tried; otherwise keeps the
            // current one.
            if (selectedService == null || !IsAvailable(selectedService))
                selectedService = getNextService();

            if (selectedService == null)
            {
                // With no service available, the pool is told that all are down, unless the caller
                // passed false.
                if (reduceBypassDuration)
                    pool.allServicesDown();
            }

            return selectedService;
        }

        /// <summary>
        /// Tells the caller whether the service is marked as failed. Failed service will be
        /// ignored when getting the service to return again until the service
        /// is out of markedAsFailed duration specified in the config.
        /// </summary>
        /// <param name="service">Service to check if failed.</param>
        /// <returns></returns>
        public bool isFailed(TService service)
        {
            return pool.isFailed(service);

        }

        /// <summary>
        /// Marks the service as failed. When the service is failed, selector will skip the service
        /// in future until the duration is elapsed. When the duration is elapsed service will be used
        /// by the selector to return again
        /// </summary>
        /// <param name="service">Service to mark as failed</param>
        public void markFailed(TService service)
        {
            pool.markFailed(service);
        }

        /// <summary>
        /// Check if the service has been marked as tried.
        /// Tried services will not be returned by the selector until all services
        /// are tried.
        /// </summary>
        /// <param name="service">Service to check if tried</param>
        /// <returns></returns>
        private bool isTried(TService service)
        {
            bool result;
            lock (triedServicesLock)
            {
                result = triedServices.Contains(service);
            }
            return result;
        }

        /// <summary>
        /// Mark the service as tried. Once marked tried, selector will not return the service
        /// until all the other services are tried.
        /// </summary>
        /// <param name="service">Service to mark as tried</param>
        public void markTried(TService service)
        {
            lock (triedServicesLock)
            {
                triedServices.Add(service);
            }
        }

        /// <summary>
        /// Clears all the tried services marking from all the services, and thus making all the services available.
        /// </summary>
        public void clearTriedServices()
        {
            lock (triedServicesLock)
            {
                // Replaces the set with a new one instead of clearing it.
                triedServices = new HashSet<TService>();
            }
        }

        /// <summary>
        /// Checks given service is not failed and not tried, thus available for next attempt
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        protected bool IsAvailable(TService service)
        {
            // A service counts only if the pool has not marked it failed and this selector has not
            // tried it.
            return !isFailed(service) && !isTried(service);
        }
    }
}
