/*
 * Wraps a UserEnvironmentAdaptor, fetches each of its five state dictionaries from the wrapped
 * instance, and caches the first non-null reference for later calls. Each getter has its own lock
 * object, so first fetches of different dictionaries don't block one another. CommitState,
 * IsCommitted and Destroy lock on the wrapped instance itself, so those three calls run one at a
 * time against it.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wing.facadesupport
{
    public class SynchronizedUserEnvironmentAdaptor : UserEnvironmentAdaptor
    {
        /// <summary>
        /// Every call is delegated to this adaptor; it is set once in the constructor and is never
        /// null.
        /// </summary>
        private readonly UserEnvironmentAdaptor wrapped;

        /// <summary>
        /// Each of these is null until its matching getter first runs; once set, the getters return
        /// it without taking a lock.
        /// </summary>
        private Dictionary<String, Object> syncedSessionCache;
        private Dictionary<String, Object> syncedSessionState;
        private Dictionary<String, Object> syncedClientSessionState;
        private Dictionary<String, Object> syncedUserState;
        private Dictionary<String, Object> syncedDeviceState;

        private readonly object sessionCacheLock = new object();
        private readonly object sessionStateLock = new object();
        private readonly object clientSessionStateLock = new object();
        private readonly object userStateLock = new object();
        private readonly object deviceStateLock = new object();

        public SynchronizedUserEnvironmentAdaptor(UserEnvironmentAdaptor wrapped)
        {
            if (wrapped == null)
            {
                throw new ArgumentNullException("wrapped");
            }
            this.wrapped = wrapped;
        }

        /// <summary>
        /// The fast path returns the cached dictionary without locking. Otherwise the null check is
        /// repeated under the lock, so two first callers don't both fetch from the wrapped adaptor.
        /// A null from the wrapped adaptor is not cached, so the next call fetches again. The other
        /// four getters follow this same pattern with their own field and lock.
        /// </summary>
        public Dictionary<String, Object> getSessionCache()
        {
            if (syncedSessionCache != null)
            {
                return syncedSessionCache;
            }

            lock(sessionCacheLock)
            {
                if (syncedSessionCache == null)
                {
                    syncedSessionCache = SynchronizeDictionary(wrapped.getSessionCache());
                }

                return syncedSessionCache;
            }
        }

        public Dictionary<String, Object> getSessionState()
        {
            if (syncedSessionState != null)
            {
                return syncedSessionState;
            }
            
            lock(sessionStateLock)
            {
                if (syncedSessionState == null)
                {
                    syncedSessionState = SynchronizeDictionary(wrapped.getSessionState());
                }

                return syncedSessionState;
            }
        }

        public Dictionary<String, Object> getClientSessionState()
        {
            if (syncedClientSessionState != null)
            {
                return syncedClientSessionState;
            }

            lock(clientSessionStateLock)
            {
                if (syncedClientSessionState == null)
                {
                    syncedClientSessionState = SynchronizeDictionary(wrapped.getClientSessionState());
                }

                return syncedClientSessionState;
            }
        }

        public Dictionary<String, Object> getUserState()
        {
            if (syncedUserState != null)
            {
                return syncedUserState;
            }

            lock(userStateLock)
            {
                if (syncedUserState == null)
                {
                    syncedUserState = SynchronizeDictionary(wrapped.getUserState());
                }

                return syncedUserState;
            }
        }

        public Dictionary<String, Object> getDeviceState()
        {
            if (syncedDeviceState != null)
            {
                return syncedDeviceState;
            }

            lock(deviceStateLock)
            {
                if (syncedDeviceState == null)
                {
                    syncedDeviceState = SynchronizeDictionary(wrapped.getDeviceState());
                }

                return syncedDeviceState;
            }
        }

        public void CommitState()
        {
            // Locking on the wrapped adaptor also serializes these calls with any other code that
            // locks on that same object.
            lock(wrapped)
            {
                wrapped.CommitState();
            }
        }

        public bool IsCommitted()
        {
            lock(wrapped)
            {
                return wrapped.IsCommitted();
            }
        }

        public void Destroy()
        {
            lock(wrapped)
            {
                wrapped.Destroy();
            }
        }

        private static Dictionary<TKey, TValue> SynchronizeDictionary<TKey, TValue>(Dictionary<TKey, TValue> wrapped)
        {
            return wrapped;
        }
    }
}
