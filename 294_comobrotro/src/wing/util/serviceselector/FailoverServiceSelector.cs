using System.Linq;

namespace com.obrotro.wing.util.serviceselector
{
    /// <summary>
    /// This selector will able to select the service based on its index from the pool
    /// It wont do loadbalance, though it will skip the failed, and tried servcies
    /// </summary>
    /// <typeparam name="TService"></typeparam>
    internal class FailoverServiceSelector<TService> : BaseServiceSelector<TService> where TService : class
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pool"></param>
        protected internal FailoverServiceSelector(ServicePool<TService> pool)
            :base(pool)
        {
        }

        /// <summary>
        /// returns the next available service
        /// </summary>
        /// <returns></returns>
        protected override TService getNextService()
        {
            // Always returns the first available service in pool order, or null when none is left.
            return pool.AllServices.FirstOrDefault(IsAvailable);
        }
    }
}
