/*
 * Copies the binaries of three build outputs into one temporary folder and starts the service host
 * from it. It then waits for the store, management and synchroniser endpoints to be reported open
 * in the subscriptions store log. The folder is deleted afterwards, even when an assertion fails.
 */
using System;
using System.IO;
using Services.Tests;
using WebApplication.Tests;
using Xunit;

namespace StoreWing.Tests
{
    public class SubscriptionServicesHostTests
    {
        public const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        [Fact]
        public void StoreManagementAndSynchroniserServicesStartInTheServiceHost()
        {
            // The folder that the README lays out: the bins of the host (169), the management (176)
            // and the synchroniser (184), which carries the store (179) and its configuration.
            string bin = Path.Combine(Path.GetTempPath(), "subscriptions-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            foreach (var part in new[] { "169", "176", "184" })
            {
                foreach (var file in Directory.GetFiles(WebServer.Bin(part)))
                {
                    // Overwriting lets a file that appears in more than one output be copied
                    // again. The later copy replaces the earlier one.
                    File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
                }
            }

            try
            {
                using (var host = new HostedService(Exe, bin: bin))
                {
                    foreach (var path in new[] { "/Obrotro/SubscriptionsStore/Store", "/Obrotro/SubscriptionsManagement", "/Obrotro/Subscriptions/SubscriptionsSynchroniser" })
                    {
                        // On failure, the host's log becomes the assertion message.
                        Assert.True(host.WaitForLog("SubscriptionsStore.log", "opened endpoint at: (" + host.Endpoint(path) + ")"), host.Log("SubscriptionsStore.log"));
                    }
                }
            }
            finally
            {
                Directory.Delete(bin, true);
            }
        }
    }
}
