using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace WebProxy.Tests
{
    public class ProxyTests
    {
        [Fact]
        public void ProxyStartsFromItsWebConfigAndRefusesStoreCallsUntilDiscoveryWorks()
        {
            using (var proxy = new ProxyServer("http://127.0.0.1:9/discovery"))
            {
                var page = proxy.Send(HttpMethod.Get, "");
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                Assert.Equal("DENY", page.Headers.GetValues("X-FRAME-OPTIONS").Single());

                Assert.Equal(HttpStatusCode.InternalServerError, proxy.Send(HttpMethod.Post, "Resources/List").StatusCode);
                Assert.Contains("The Web Receiver application has started", proxy.Log);
                Assert.Contains("store discovery service", proxy.Log);
            }
        }
    }
}
