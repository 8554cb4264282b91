using Services.Tests;
using Xunit;

namespace StoreWing.Tests
{
    public class SubscriptionServicesHostTests
    {
        public const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        [Fact]
        public void StoreManagementAndSynchroniserServicesStartInTheServiceHost()
        {
            using (var host = new HostedService(Exe))
            {
                foreach (var path in new[] { "/Obrotro/SubscriptionsStore/Store", "/Obrotro/SubscriptionsManagement", "/Obrotro/Subscriptions/SubscriptionsSynchroniser" })
                {
                    Assert.True(host.WaitForLog("SubscriptionsStore.log", "opened endpoint at: (" + host.Endpoint(path) + ")"), host.Log("SubscriptionsStore.log"));
                }
            }
        }
    }
}
