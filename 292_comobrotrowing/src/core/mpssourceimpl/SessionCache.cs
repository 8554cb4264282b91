using System.Threading;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>Threadsafe cache of sessions of an MPS source</summary>
    internal class SessionCache
    {
        private readonly ReaderWriterLockSlim cacheLock = new ReaderWriterLockSlim();
        /// <summary>
        /// sessions and hasActiveSessions are only read or written under cacheLock, so readers
        /// always see a matching pair.
        /// </summary>
        private AppSet sessions;
        private bool hasActiveSessions;

        public void setSessions(AppSet newSessions, bool includesActive)
        {
            cacheLock.EnterWriteLock();
            // A null set always clears the active flag, so the flag can never be true without a
            // set.
            if (newSessions == null)
            {
                sessions = null;
                hasActiveSessions = false;
            }
            else
            {
                sessions = newSessions;
                hasActiveSessions = includesActive;
            }
            cacheLock.ExitWriteLock();
        }

        public bool hasSessions(bool active)
        {
            cacheLock.EnterReadLock();
            // Asking for inactive sessions is true whenever any set is cached. Asking for active
            // sessions also requires the set to include them.
            bool result = active ? (sessions != null && hasActiveSessions) : (sessions != null);
            cacheLock.ExitReadLock();
            return result;
        }

        public AppSet getSessions(bool active)
        {
            cacheLock.EnterReadLock();
            // Returns the cached set when inactive sessions are asked for, or when active sessions
            // are asked for and the cached set includes them. Otherwise it returns null.
            AppSet result = (!active || hasActiveSessions) ? sessions : null;
            cacheLock.ExitReadLock();
            return result;
        }
    }
}
