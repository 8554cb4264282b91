/*
 * Checks that opening a WingSocket to a port with no listener throws a SocketException whose code
 * is ConnectionRefused.
 */
using System.Net.Sockets;
using Utilities;
using Xunit;

namespace Wing.Tests
{
    public class WingSocketTests
    {
        [Fact]
        public void ARefusedConnectionGivesTheConnectionError()
        {
            var e = Assert.Throws<SocketException>(() => new WingSocket("127.0.0.1", StandInFarm.FreePort(), 0));

            Assert.Equal(SocketError.ConnectionRefused, e.SocketErrorCode);
        }
    }
}
