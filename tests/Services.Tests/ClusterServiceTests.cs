/*
 * Starts the service hosting executable with its shipped configuration. It then waits for the
 * cluster service log to report both cluster endpoints opened: the main one and the local one.
 */
using Xunit;

namespace Services.Tests
{
    public class ClusterServiceTests
    {
        private const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        [Fact]
        public void HostingServiceOpensTheClusterServicesItsStartupModulesRegister()
        {
            using (var service = new HostedService(Exe))
            {
                // The shipped configuration must declare the local join service; otherwise the
                // second wait below cannot succeed.
                Assert.Contains("clusterJoinServiceLocal", service.Configuration);
                Assert.True(service.WaitForLog("ClusterService.log", "opened endpoint at: (" + service.Endpoint("/Obrotro/ClusterService") + ")"), service.Log("ClusterService.log"));
                Assert.True(service.WaitForLog("ClusterService.log", "opened endpoint at: (" + service.Endpoint("/Obrotro/ClusterService/Local") + ")"), service.Log("ClusterService.log"));
            }
        }
    }
}
