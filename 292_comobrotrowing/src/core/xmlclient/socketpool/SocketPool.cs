using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Utilities;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    [DebuggerDisplay("SocketPool {GetHashCode(),nq}")]
    internal class SocketPool
    {
        /// <summary>
        /// This is the ratio at which we wish to keep the number of sockets.
        /// </summary>
        private const double SOCKETS_READY_RATIO = 0.35;
        /// <summary>
        /// Tolerance around the ratio: the pool only shrinks above 0.40 and only grows below 0.30,
        /// which avoids flapping.
        /// </summary>
        private const double MARGIN = 0.05;

        private readonly CreateSocketFunction CreateSocketInternal;

        private ObrotroPooledSocket CreateSocket(int connectTimeout)
        {
            return new ObrotroPooledSocket(this, CreateSocketInternal(connectTimeout), key);
        }
        private readonly HashSet<ObrotroPooledSocket> socketsInUse = new HashSet<ObrotroPooledSocket>();
        private readonly HashSet<ObrotroPooledSocket> socketsAvailable = new HashSet<ObrotroPooledSocket>();
        private readonly ReaderWriterLockSlim poolLock = new ReaderWriterLockSlim();
        private readonly SocketKey key;
        private readonly int poolNum;
        /// <summary>
        /// Used only to label trace output. The increment is not atomic.
        /// </summary>
        private static int poolCount = 0;

        private delegate IWingSocket CreateSocketFunction(int connectTimeout);

        public SocketPool(SocketKey key)
        {
            poolNum = poolCount++;
            this.key = key;

            // The check uses the exact type, because the subclass keys need SSL or relay creation.
            if (key.GetType().Equals(typeof (MultiplexedSslSocketKey)))
            {
                MultiplexedSslSocketKey mkey = (MultiplexedSslSocketKey) key;
                CreateSocketInternal =
                    connectTimeout =>
                        com.obrotro.sdk.security.SslSocketFactory.createMultiplexedSslSocket(mkey.proxy, mkey.proxyPort,
                                                                                            mkey.host, mkey.port,
                                                                                            mkey.model, connectTimeout);
            }
            else if (key.GetType().Equals(typeof (SslSocketKey)))
            {
                SslSocketKey skey = (SslSocketKey) key;
                CreateSocketInternal =
                    connectTimeout =>
                        com.obrotro.sdk.security.SslSocketFactory.createSslSocket(skey.host, skey.port,
                                                                                 skey.model, connectTimeout);
            }
            else // regular socket
            {
                CreateSocketInternal = connectTimeout => SocketFactory.createLocalSocket(key.host, key.port, connectTimeout);
            }
        }

        /// <summary>
        /// retrieve a socket from the pool
        /// </summary>
        /// <remarks>
        /// This function does not do any socket state checking. Note that a socket returned might no longer be connected.
        /// This situation can occur if the remote end was idle for too long, and TCP keep-alive determined the socket to be inactive, for example.
        /// It is the responsibility of the caller to replace the socket in such a situation. An overloaded function, <see cref="SocketPool.replaceSocket(com.obrotro.wing.core.xmlclient.socketpool.ObrotroPooledSocket,int)"/> is provided just for the purpose.
        /// </remarks>
        public ObrotroPooledSocket getSocket(int timeout)
        {
            poolLock.EnterWriteLock();
            try
            {
                WingTraceHelper.SocketPoolTracer.WriteInformation("getSocket() called by pool {0}", poolNum);
                ObrotroPooledSocket obrotroPooledSocket;

                // Idle sockets are reused first. A new connection is opened only when none are
                // idle, and that happens while holding the write lock.
                if (socketsAvailable.Count > 0)
                {
                    obrotroPooledSocket = socketsAvailable.First();
                    socketsAvailable.Remove(obrotroPooledSocket);
                }
                else
                {
                    obrotroPooledSocket = CreateSocket(timeout);
                }

                socketsInUse.Add(obrotroPooledSocket);

                WingTraceHelper.SocketPoolTracer.WriteInformation("getSocket({0}) exit pool {1}", obrotroPooledSocket.GetHashCode(), poolNum);

                return obrotroPooledSocket;
            }
            finally
            {
                poolLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Replace a socket inline.
        /// </summary>
        /// <remarks>
        /// To be used in the event of stale sockets discovered internally.
        /// Strategy: The original object is retained and the original socket will be disposed.
        /// The original socket's implementation is merged, and war-pat of the replacement socket's implementation.
        /// </remarks>
        /// <param name="socket">the socket to be replaced</param>
        /// <param name="timeout">time to retry socket creation till</param>
        public void replaceSocket(ObrotroPooledSocket socket, int timeout)
        {
            WingTraceHelper.SocketPoolTracer.WriteInformation("replaceSocket(" + socket.GetHashCode() + ") pool " + poolNum);

            poolLock.EnterWriteLock();
            try
            {
                // The socket is taken out of the in-use set, so AdjustPoolSize ratios no longer
                // count it. The slow connect runs outside the lock so the pool isn't blocked.
                socketsInUse.Remove(socket);
            }
            finally
            {
                poolLock.ExitWriteLock();
            }
            // If this throws, the old impl stays merged and the socket stays untracked.
            IWingSocket replacementSocket = CreateSocketInternal(timeout);
            socket.merge(replacementSocket);

            WingTraceHelper.SocketPoolTracer.WriteInformation("replaceSocket(" + replacementSocket.GetHashCode() + ") exit pool " + poolNum);
        }

        /// <summary>
        /// fill up the pool depending on whether we find ourselves in shortage or in excess
        /// 
        /// USE: Send to a thread
        /// 
        /// STRATEGY: creates a clump of sockets (=2) simultaneously if the pool is deficient
        /// </summary>
        /// <remarks>
        /// PERFORMANCE: On receiving GROW, do not know whether it goes on a per CPU basis or has other interesting significance.
        /// PREFERABLE STRATEGY: Grow just so that it becomes sufficient, and try again. This can happen if:
        /// a) connections are trickling in at a regular rate, which is happening now
        /// b) connections can start trickling in at a regular rate, in which case this design performs better:
        ///     an application that starts up can choose to keep a reservoir of X sockets waiting. keeping this preference
        ///     will obviously make the application perform better unlike the current design that will force it to go pay
        ///     the price of socket creation all over again.
        ///     
        /// Further improvements:
        /// Possibility of some sort of load-balancing algorithm in place. Again not sure.
        /// </remarks>
        public void AdjustPoolSize(int minPoolSize, int createSocketTimeout)
        {
            WingTraceHelper.SocketPoolTracer.WriteInformation("AdjustPoolSize() called on pool " + poolNum);

            // Counts calls since the pool was created and is never reset. Shrinking is only
            // allowed from the fourth call onward.
            lastShrink++;

            poolLock.EnterUpgradeableReadLock();
            try
            {
                int used = socketsInUse.Count;
                int available = socketsAvailable.Count;
                int total = used + available;
                // An empty pool gives 0/0 = NaN, but the minPoolSize check below returns before
                // NaN is compared.
                double ratio = (available / (double) total);

                WingTraceHelper.SocketPoolTracer.WriteInformation("AdjustPoolSize() stats: in use ({0}), available ({1}), ratio ({2})", used, available, ratio);

                if (available < minPoolSize)
                {
                    grow(minPoolSize - available, createSocketTimeout);
                    WingTraceHelper.SocketPoolTracer.WriteInformation("AdjustPoolSize() exit pool " + poolNum);
                    return;
                }

                if (ratio > SOCKETS_READY_RATIO + MARGIN && lastShrink > 3)
                {
                    // This trims down to about 35% of the idle sockets. For example, with 20
                    // available, num = 20 - 7 = 13, leaving 7.
                    int num = (int) (available - (available * SOCKETS_READY_RATIO));
                    if ((available - num) < minPoolSize)
                    {
                        // If the trim would leave fewer than the minimum, it is limited so that at
                        // least minPoolSize + 2 idle sockets remain.
                        num = available - minPoolSize - 2; // -Minimum for shrink() algorithm
                    }

                    if (num < 2)
                    {
                        WingTraceHelper.SocketPoolTracer.WriteInformation("AdjustPoolSize()ns exit pool " + poolNum);
                        return;
                    }

                    shrink(num);
                }
                else if (ratio < SOCKETS_READY_RATIO - MARGIN)
                {
                    // This grows to about 40% of the total. For example, with 20 in use and 5
                    // available, num = (int)(25*0.4 - 5) = 5.
                    int num = (int) ((total)*(SOCKETS_READY_RATIO + MARGIN) - available);
                    if (num < 2)
                    {
                        WingTraceHelper.SocketPoolTracer.WriteInformation("AdjustPoolSize()ng exit pool " + poolNum);
                        return;
                    }
                    grow(num, createSocketTimeout);
                }
            }
            finally
            {
                poolLock.ExitUpgradeableReadLock();
            }

            WingTraceHelper.SocketPoolTracer.WriteInformation("AdjustPoolSize() exit pool " + poolNum);
        }

        /// <summary>
        /// Called under the upgradeable read lock. The write lock is taken only to publish the new
        /// sockets, so connects don't block readers.
        /// </summary>
        private void grow(int socketsToCreate, int createSocketTimeout)
        {
            WingTraceHelper.SocketPoolTracer.WriteInformation("grow() pool {0} by {1}", poolNum, socketsToCreate);

            List<ObrotroPooledSocket> newSocketList = new List<ObrotroPooledSocket>(socketsToCreate);
            WingTraceHelper.SocketPoolTracer.WriteInformation("creating {0} sockets start", socketsToCreate);
            try
            {
                for (int i = 0; i < socketsToCreate; i++)
                {
                    newSocketList.Add(CreateSocket(createSocketTimeout));
                }
            }
            catch (Exception e)
            {
                WingTraceHelper.SocketPoolTracer.WriteInformation("Exception thrown when creating socket no. {0}: {1}", newSocketList.Count, e);
            }
            WingTraceHelper.SocketPoolTracer.WriteInformation("creating sockets end; created {0} of {1}", newSocketList.Count, socketsToCreate);

            if (newSocketList.Count > 0)
            {
                poolLock.EnterWriteLock();
                try
                {
                    socketsAvailable.UnionWith(newSocketList);
                }
                finally
                {
                    poolLock.ExitWriteLock();
                }
            }
            WingTraceHelper.SocketPoolTracer.WriteInformation("grow() exit pool {0}", poolNum);
        }

        private int lastShrink = 0;
        private void shrink(int number)
        {
            poolLock.EnterWriteLock();
            WingTraceHelper.SocketPoolTracer.WriteInformation("shrink() pool {0} by {1}", poolNum, number);
            try
            {
                // Which idle sockets are dropped is unordered, because HashSet has no ordering.
                List<ObrotroPooledSocket> deadSocketsList = socketsAvailable.Take(number).ToList();
                foreach (ObrotroPooledSocket socket in deadSocketsList)
                {
                    socketsAvailable.Remove(socket);
                    socket.kill();
                }
            }
            finally
            {
                poolLock.ExitWriteLock();
            }

            WingTraceHelper.SocketPoolTracer.WriteInformation("shrink() exit pool {0}", poolNum);
        }


        /// <summary>
        /// Works on any socket passed in, even one not in the in-use set.
        /// </summary>
        public void returnSocket(ObrotroPooledSocket obrotroPooledSocket)
        {
            WingTraceHelper.SocketPoolTracer.WriteInformation("returnSocket() pool {0}", poolNum);

            poolLock.EnterWriteLock();
            try
            {
                socketsInUse.Remove(obrotroPooledSocket);
                socketsAvailable.Add(obrotroPooledSocket);
                WingTraceHelper.SocketPoolTracer.WriteInformation("returnSocket() exit pool {0}", poolNum);
            }
            finally
            {
                poolLock.ExitWriteLock();
            }
        }

        // Remove a pooled socket, but don't close it (that will be done later)
        public void removeSocket(ObrotroPooledSocket obrotroPooledSocket)
        {
            poolLock.EnterWriteLock();
            try
            {
                WingTraceHelper.SocketPoolTracer.WriteInformation("removeSocket() pool {0}", poolNum);
                socketsInUse.Remove(obrotroPooledSocket);
                WingTraceHelper.SocketPoolTracer.WriteInformation("removeSocket() exit pool {0}", poolNum);
            }
            finally
            {
                poolLock.ExitWriteLock();
            }
        }

        public void dispose()
        {

        }
    }
}
