/*
 * Maps connection keys to SocketPools in one process-wide dictionary and runs a background loop
 * that resizes every pool. Each getter builds a key from its arguments, finds or creates the pool
 * under keyMapLock, takes a socket from it and applies the read timeout. Replacement and
 * destruction find the pool again through the socket's own Key. Managers are counted: all
 * instances share the pools, and only disposing the last live one disposes the pools and clears
 * the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    internal class SocketPoolManager
    {
        /// <summary>
        /// Static, so every manager instance shares the same pools. Disposing the last live manager
        /// clears them for all.
        /// </summary>
        private static readonly Dictionary<SocketKey, SocketPool> keyToPoolMap = new Dictionary<SocketKey, SocketPool>();
        /// <summary>
        /// The number of constructed managers not yet disposed; dispose clears the shared pools
        /// when it reaches 0.
        /// </summary>
        private static int liveManagers = 0;
        private static readonly ReaderWriterLockSlim keyMapLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Pause in milliseconds between rounds of the adjusting loop, which is 10 seconds.
        /// </summary>
        private const int WAIT_TIME = 10000;
        internal int minimumPoolSize;
        private readonly int socketTimeoutMillis;
        private volatile bool disposed = false;
        private readonly Thread poolAdjuster;

        private static bool threadStarted = false;

        public SocketPoolManager(int minPooledSockets, int socketTimeoutMillis)
        {
            minimumPoolSize = minPooledSockets;
            this.socketTimeoutMillis = socketTimeoutMillis;
            Interlocked.Increment(ref liveManagers);
            // Only the first manager in the process starts the adjuster thread; later managers
            // leave poolAdjuster null. The thread runs on the instance that started it, so its
            // loop ends when that instance is disposed.
            if (!threadStarted)
            {
                threadStarted = true;
                poolAdjuster = new Thread(AdjustPoolThreadRun) {IsBackground = true};
                poolAdjuster.Start();
            }
        }

        public IWingSocket getSocket(string host, int port, int socketCreationTimeoutMillis)
        {
            SocketKey key = new SocketKey(host, port);
            return getSocketInternal(key, socketCreationTimeoutMillis);
        }

        public IWingSocket getSslSocket(string host, int port, com.obrotro.sdk.security.ssl.ConnectionModel model, int socketCreationTimeoutMillis)
        {
            SslSocketKey key = new SslSocketKey(host, port, model);
            return getSocketInternal(key, socketCreationTimeoutMillis);
        }

        public IWingSocket getMultiplexedSslSocket(string relayHost, int relayPort, string finalHost, int finalPort, com.obrotro.sdk.security.ssl.ConnectionModel model, int socketCreationTimeoutMillis)
        {
            MultiplexedSslSocketKey key = new MultiplexedSslSocketKey(relayHost, relayPort, finalHost, finalPort, model);
            return getSocketInternal(key, socketCreationTimeoutMillis);
        }

        private IWingSocket getSocketInternal(SocketKey key, int socketCreationTimeoutMillis)
        {
            SocketPool pool = getOrCreateSocketPoolForKey(key);
            ObrotroPooledSocket ret = pool.getSocket(socketCreationTimeoutMillis);
            // Set on every hand-out, including reused sockets, so a timeout changed by an earlier
            // user does not carry over.
            ret.SoTimeout = socketTimeoutMillis;
            return ret;
        }

        private static void AddSocketPoolKey(SocketKey key)
        {
            try
            {
                keyMapLock.EnterWriteLock();
                // Checked again under the write lock, so that Add never throws on a key that is
                // already present.
                if (!keyToPoolMap.ContainsKey(key))
                {
                    keyToPoolMap.Add(key, new SocketPool(key));
                }

            }
            finally
            {
                keyMapLock.ExitWriteLock();
            }
        }

        private static SocketPool getOrCreateSocketPoolForKey(SocketKey key)
        {
            // An upgradeable read lets only one thread at a time decide to insert, while plain
            // readers such as GetPoolList continue. The nested write lock upgrades it only when
            // the key is missing.
            keyMapLock.EnterUpgradeableReadLock();
            try
            {
                if (!keyToPoolMap.ContainsKey(key))
                {
                    AddSocketPoolKey(key);
                }
                return keyToPoolMap[key];
            }
            finally
            {
                keyMapLock.ExitUpgradeableReadLock();
            }
        }

        public void replaceSocket(ObrotroPooledSocket ret, int socketCreationTimeoutMillis)
        {
            if (ret == null)
            {
                throw new ArgumentNullException("ret");
            }
            // Creates a new pool if a final dispose has cleared this socket's key from the map.
            SocketPool pool = getOrCreateSocketPoolForKey(ret.Key);
            pool.replaceSocket(ret, socketCreationTimeoutMillis);
        }

        /// <summary>
        /// Safely get a list of all pools
        /// </summary>
        /// <returns>an array of the available pools at the time of checking</returns>
        /// <remarks>
        /// IMPORT NOTE: always call this to get a list of pools to work upon, and not iterate over another list that might get mutated.
        /// A read lock on the dictionary's keys is held while the pool is being fetched.
        /// See <see cref="keyMapLock"/>
        /// </remarks>
        private static IEnumerable<SocketPool> GetPoolList()
        {
            try
            {
                keyMapLock.EnterReadLock();
                // Copied to an array so that callers iterate after the lock is released; pools
                // added later show up only in the next round.
                return keyToPoolMap.Values.ToArray();
            }
            finally
            {

                keyMapLock.ExitReadLock();
            }
        }

        private void AdjustPoolThreadRun()
        {
            while (!disposed)
            {
                try
                {
                    foreach (SocketPool pool in GetPoolList())
                    {
                        // -1 is passed as the connect timeout for any sockets that the loop
                        // creates.
                        pool.AdjustPoolSize(minimumPoolSize, -1);
                    }
                    Thread.Sleep(WAIT_TIME);
                }
                catch (Exception e)
                {
                    // Errors are logged and the loop continues; a failing round also skips the
                    // sleep.
                    WingTraceHelper.SocketPoolTracer.WriteError("AdjustPoolThreadRun() unexpected exception: " + e.Message + ":" + e.StackTrace);
                }
            }
        }

        /// <summary>
        /// This causes the pooled socket to be removed from the pool, and not returned for future usage.
        /// </summary>
        /// <param name="pooledSocket"></param>
        public void destroySocket(ObrotroPooledSocket pooledSocket)
        {
            SocketPool pool = getOrCreateSocketPoolForKey(pooledSocket.Key);
            // Only drops the socket from the in-use set; it is neither closed nor made available
            // again.
            pool.removeSocket(pooledSocket);
        }

        public void dispose()
        {
            WingTraceHelper.SocketPoolTracer.WriteInformation("dispose()");
            try
            {
                keyMapLock.EnterWriteLock();
                // The disposed check makes a repeated dispose on one instance decrement the count
                // only once.
                if (!disposed && Interlocked.Decrement(ref liveManagers) == 0)
                {
                    foreach (KeyValuePair<SocketKey, SocketPool> keyValue in keyToPoolMap)
                    {
                        keyValue.Value.dispose();
                    }
                    keyToPoolMap.Clear();
                }
                disposed = true;
            }
            finally
            {
                keyMapLock.ExitWriteLock();
            }
            WingTraceHelper.SocketPoolTracer.WriteInformation("dispose() exit");
        }
    }
}
