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
        private static readonly Query Applications = new Query
        {
            Rules = { new QueryRule(AttributeName.RESOURCE_TYPE, QueryOperator.EQUALS, "Obrotro.MPS.Application") }
        };

        [Fact]
        public void FailsOverToTheNextXmlServiceWhenOneDoesNotAnswer()
        {
            using (var farm = new StandInFarm())
            {
                var configuration = farm.Configuration("127.0.0.1:" + StandInFarm.FreePort(), farm.Address);
                configuration.MPSFarmConfigs[0].UseLoadBalancing = false;
                ISource source = new MPSSourceImplFactory().createMPSSource(new Site(), configuration.MPSFarmConfigs[0], configuration, new Dictionary<string, object>());

                QueryResult result = source.findResources(Applications, new UserContext(StandInFarm.Alice()));

                Assert.Equal(new[] { "Calculator", "Notepad" }, result.Resources.Select(r => r.GetDisplayName()).OrderBy(n => n));
            }
        }

        [Fact]
        public void AFarmWhoseXmlServicesDoNotAnswerIsUnavailable()
        {
            using (var farm = new StandInFarm())
            {
                var configuration = farm.Configuration("127.0.0.1:" + StandInFarm.FreePort());
                ISource source = new MPSSourceImplFactory().createMPSSource(new Site(), configuration.MPSFarmConfigs[0], configuration, new Dictionary<string, object>());

                Assert.ThrowsAny<SourceIOException>(() => source.findResources(Applications, new UserContext(StandInFarm.Alice())));
            }
        }

        [Fact]
        public void APooledSocketIsHandedOutAgainOnceClosed()
        {
            using (var farm = new StandInFarm())
            {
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

        /// <summary>
        /// True when the second socket asked for is the connection of the first, closed before.
        /// </summary>
        private static bool Reconnects(IOConfig io, int port)
        {
            IWingSocket first = io.SocketFactory.createSocket("127.0.0.1", port);
            var connection = first.UnderlyingNetSocket;
            first.Close();
            IWingSocket second = io.SocketFactory.createSocket("127.0.0.1", port);
            bool same = second.UnderlyingNetSocket == connection;
            io.SocketFactory.destroySocket(second);
            return same;
        }
    }
}
