using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.Service;
using Obrotro.DeliveryServices.Framework.Utilities;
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
                Assert.Contains("clusterJoinServiceLocal", service.Configuration);
                Assert.True(service.WaitForLog("ClusterService.log", "opened endpoint at: (" + service.Endpoint("/Obrotro/ClusterService") + ")"), service.Log("ClusterService.log"));
                Assert.True(service.WaitForLog("ClusterService.log", "opened endpoint at: (" + service.Endpoint("/Obrotro/ClusterService/Local") + ")"), service.Log("ClusterService.log"));
            }
        }

        [Fact]
        public void JoinerWithAWrongPasscodeIsRefused()
        {
            IoCHelper.Instance.SetupIoC();
            var authorizer = IoC.Resolve<ServiceController>();
            var passcode = authorizer.GetPasscode().Passcode;

            var response = authorizer.DoAuthorization(new ClusterAuthorizationRequest(passcode + "0", new ServerInfo("JOINER", "joiner.example")));

            Assert.Equal(ClusterJoinStatus.AuthPasscodeMismatch, response.Status);
            Assert.True(string.IsNullOrEmpty(response.SecurityCode));
        }
    }
}
