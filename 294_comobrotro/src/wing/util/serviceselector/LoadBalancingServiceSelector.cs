/*
 * Chooses the next service from a pool. The first choice is a random one among the available
 * services. After that it moves round-robin from the current service to the next available one,
 * wrapping past the end, and returns null when none is available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace com.obrotro.wing.util.serviceselector
{
    internal class LoadBalancingServiceSelector<TService> : BaseServiceSelector<TService> where TService : class
    {
        protected internal LoadBalancingServiceSelector(ServicePool<TService> pool) : base(pool)
        {
        }

        protected override TService getNextService()
        {
            var services = pool.AllServices;
            if (selectedService == null)
            {
                var available = services.Where(IsAvailable).ToList();
                if (available.Count <= 0)
                    return null;
                return GetRandomItem(available);
            }

            // The current service must still be in the pool list; otherwise an exception is thrown
            // rather than restarting the choice.
            int index = services.IndexOf(selectedService);
            if (index == -1)
                throw new Exception("service not found");

            // Example with three services and the current one at index 1: index 2 is checked, then
            // 0. If neither is available, the walk comes back to 1 and returns it only if it is
            // itself available, else null.
            int start = index;
            do
            {
                index++;
                if (index >= services.Count)
                    index = 0;
                if (index == start)
                {
                    TService current = services[index];
                    return IsAvailable(current) ? current : null;
                }
            } while (!IsAvailable(services[index]));
            return services[index];
        }

        private static T GetRandomItem<T>(IList<T> items)
        {
            int count = items.Count;
            int index = RandomUtilities.GetRandom(count);
            return items[index];
        }
    }
}
