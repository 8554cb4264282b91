/*
 * Tests farm failover and socket pooling. The failover tests list a port nothing listens on, alone
 * or before the StandInFarm, and expect either the farm's applications or a SourceIOException. The
 * pooling tests compare the underlying socket of two createSocket calls, through Reconnects or
 * inline. Each pooling IOConfig is disposed in finally, so its pooled connections end with the
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient;
using Utilities;
using Xunit;

namespace Wing.Tests
{
    public class SocketPoolAndFailoverTests
    {
        [Fact]
        public void FailsOverToTheNextXmlServiceWhenOneDoesNotAnswer()
        {
            using (var farm = new StandInFarm())
            {
                // FreePort stops its listener before returning, so the first XML service listed
                // refuses connections. The farm is listed after it with LoadBalance:Off, and the
                // expected names show the query still reaches the farm.
                ISource source = StandInFarm.Source(StandInFarm.Configuration("127.0.0.1:" + StandInFarm.FreePort() + "," + farm.Address + ",LoadBalance:Off"));

                QueryResult result = source.findResources(StandInFarm.Applications, new UserContext(StandInFarm.Alice()));

                Assert.Equal(new[] { "Calculator", "Notepad" }, result.Resources.Select(r => r.GetDisplayName()).OrderBy(n => n));
            }
        }

        [Fact]
        public void AFarmWhoseXmlServicesDoNotAnswerIsUnavailable()
        {
            using (var farm = new StandInFarm())
            {
                // Here the only service listed refuses, so nothing is left to try. ThrowsAny also
                // accepts subclasses of SourceIOException.
                ISource source = StandInFarm.Source(StandInFarm.Configuration("127.0.0.1:" + StandInFarm.FreePort()));

                Assert.ThrowsAny<SourceIOException>(() => source.findResources(StandInFarm.Applications, new UserContext(StandInFarm.Alice())));
            }
        }

        [Fact]
        public void APooledSocketIsHandedOutAgainOnceClosed()
        {
            using (var farm = new StandInFarm())
            {
                // The two configurations differ only in the fourth argument, true for the one
                // named pooled, so the opposite results below come from that argument.
                var pooled = new IOConfig(5000, 5000, 1, true, 0, new Site());
                var unpooled = new IOConfig(5000, 5000, 1, false, 0, new Site());
                try
                {
                    Assert.True(Reconnects(pooled, farm.Server.Port));
                    Assert.False(Reconnects(unpooled, farm.Server.Port));
                }
                finally
                {
                    pooled.dispose();
                }
            }
        }

        [Fact]
        public void DisposingOnePoolingFactoryLeavesTheOthersPooledSockets()
        {
            using (var farm = new StandInFarm())
            {
                var kept = new IOConfig(5000, 5000, 1, true, 0, new Site());
                var other = new IOConfig(5000, 5000, 1, true, 0, new Site());
                try
                {
                    IWingSocket first = kept.SocketFactory.createSocket("127.0.0.1", farm.Server.Port);
                    var connection = first.UnderlyingNetSocket;
                    first.Close();
                    // Disposing a second pooling configuration must not close or remove the
                    // connection waiting in kept's pool. Same compares the two underlying sockets
                    // by reference.
                    other.dispose();

                    IWingSocket second = kept.SocketFactory.createSocket("127.0.0.1", farm.Server.Port);
                    Assert.Same(connection, second.UnderlyingNetSocket);
                    kept.SocketFactory.destroySocket(second);
                }
                finally
                {
                    kept.dispose();
                }
            }
        }

        /// <summary>
        /// True when the second socket asked for is the connection of the first, closed before.
        /// </summary>
        private static bool Reconnects(IOConfig io, int port)
        {
            IWingSocket first = io.SocketFactory.createSocket("127.0.0.1", port);
            var connection = first.UnderlyingNetSocket;
            first.Close();
            IWingSocket second = io.SocketFactory.createSocket("127.0.0.1", port);
            // Reference equality on the underlying socket: this is true only when the factory
            // handed out again the connection that the first Close released.
            bool same = second.UnderlyingNetSocket == connection;
            io.SocketFactory.destroySocket(second);
            return same;
        }
    }
}
