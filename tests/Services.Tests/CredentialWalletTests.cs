using System;
using System.Linq;
using Obrotro.DeliveryServices.CredentialWallet.BL;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Abstractions;
using Obrotro.DeliveryServices.DataContainer;
using Xunit;

namespace Services.Tests
{
    public class CredentialWalletTests
    {
        private const string Exe = "Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe";

        [Fact]
        public void ServiceStartsUnderMonoServiceAndOpensItsEndpoint()
        {
            using (var service = new HostedService(Exe))
            {
                var endpoint = service.Endpoint("/Obrotro/CredentialWallet");
                Assert.True(service.WaitForLog("CredentialWallet.log", "opened its endpoint at: " + endpoint), service.Log("CredentialWallet.log"));
            }
        }

        [Fact]
        public void StoredCredentialIsReturnedAndAnUnknownOneGivesNothing()
        {
            using (var wallet = new CredentialWallet(new CredentialWalletSettingsBase()))
            {
                var stored = wallet.Store(new byte[] { 7, 8, 9 }, TimeSpan.FromMinutes(5));

                var returned = wallet.Retrieve(new SecureEntryIndex(stored.Index.InnerIndex));
                Assert.Equal(new byte[] { 7, 8, 9 }, returned.GetEncryptedPassword());
                Assert.Null(wallet.Retrieve(new SecureEntryIndex(new byte[stored.Index.InnerIndex.Length])));

                // A deleted entry is no longer returned.
                wallet.Delete(stored.Index);
                Assert.Null(wallet.Retrieve(stored.Index));
            }
        }
    }
}
