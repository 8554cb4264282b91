using System;
using System.Linq;
using Obrotro.DeliveryServicesClients.Endpoints;
using Obrotro.DeliveryServicesClients.Utilities;
using WebApplication.Tests;
using Xunit;

namespace WebProxy.Tests
{
    public class ClientTests
    {
        public ClientTests()
        {
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(30));
        }

        [Fact]
        public void EndpointsClientReadsTheEndpointsDocumentOfAWebApplication()
        {
            using (var server = new WebServer())
            {
                var endpoints = new EndpointsClient().List(server.BaseUrl + "/endpoints/v1");

                var endpoint = endpoints.Endpoints.Single();
                Assert.Equal("Endpoints", endpoint.Id);
                Assert.Equal(server.BaseUrl + "/endpoints/v1", endpoint.Url);
            }
        }
    }
}
