using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// A thread-safe set whose members leave it by themselves once their time is up: an item added
    /// is contained until the timeout has passed since it was added.
    /// </summary>
    public class TimedSet<T>
    {
        private readonly TimeSpan timeout;
        private readonly Dictionary<T, DateTime> expiries = new Dictionary<T, DateTime>();

        public TimedSet(TimeSpan timeout)
        {
            this.timeout = timeout;
        }

        public void Add(T item)
        {
            lock (expiries)
            {
                expiries[item] = SystemTime.Now + timeout;
            }
        }

        public bool Contains(T item)
        {
            lock (expiries)
            {
                DateTime expiry;
                if (!expiries.TryGetValue(item, out expiry))
                {
                    return false;
                }
                if (expiry <= SystemTime.Now)
                {
                    expiries.Remove(item);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Shortens the time left for every member to at most the given timeout from now.
        /// </summary>
        public void ReduceTimeout(TimeSpan reducedTimeout)
        {
            lock (expiries)
            {
                DateTime latest = SystemTime.Now + reducedTimeout;
                foreach (T item in expiries.Keys.ToList())
                {
                    if (expiries[item] > latest)
                    {
                        expiries[item] = latest;
                    }
                }
            }
        }
    }
}
