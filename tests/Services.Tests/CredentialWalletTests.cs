/*
 * Hosts the credential wallet under mono-service and exercises it over WCF with Windows
 * authentication. A stored credential is retrieved by the index Store returns and is gone after
 * Delete. An index the wallet never issued gives null.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Services.Tests
{
    public class CredentialWalletTests
    {
        private const string Exe = "Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe";

        [Fact]
        public void CredentialStoredOverWcfIsReturnedUntilDeletedAndAnUnknownOneGivesNothing()
        {
            using (var service = new HostedService(Exe))
            {
                var endpoint = service.Endpoint("/Obrotro/CredentialWallet");
                Assert.True(service.WaitForLog("CredentialWallet.log", "opened its endpoint at: " + endpoint), service.Log("CredentialWallet.log"));

                // The 30-second send timeout bounds each call, so a hung service fails the test
                // instead of blocking it.
                var client = new CredentialWalletServiceProxyWrapper(new CredentialWalletClientSettingsBase { Endpoint = HostedService.ClientEndpoint(endpoint, AuthenticationMode.windows, 30) });
                // The caller (the tests run as root) is in the read and write roles (BUILTIN\Administrators).
                var stored = client.Store(new byte[] { 7, 8, 9 }, TimeSpan.FromMinutes(5));

                Assert.Equal(new byte[] { 7, 8, 9 }, client.Retrieve(stored.Index).EncryptedPassword);
                // The index has the length of a real one but was never returned by Store. The
                // wallet must answer with null rather than an error.
                Assert.Null(client.Retrieve(new byte[stored.Index.Length]));

                client.Delete(stored.Index);
                Assert.Null(client.Retrieve(stored.Index));
            }
        }
    }
}
