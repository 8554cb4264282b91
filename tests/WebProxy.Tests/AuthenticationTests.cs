using System;
using System.Collections.Generic;
using Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator;
using Obrotro.DeliveryServicesClients.Utilities;
using Security.Tests;
using Xunit;

namespace WebProxy.Tests
{
    public class AuthenticationTests
    {
        public AuthenticationTests()
        {
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(30));
        }

        [Fact]
        public void ProtocolEnumeratorFollowsTheStoreChallengeToTheProtocolsOnOffer()
        {
            MachineCertificate.Install();
            int port = Site.FreePort();
            string auth = "http://127.0.0.1:" + port;
            try
            {
                using (new Site("069", port, new Dictionary<string, string> { { "http://127.0.0.1:8080", auth } }))
                {
                    // What the store answers a call without a token: its realm, and the token service as the place to get one.
                    var storeChallenge = ObneZoChallenge.Parse("ObneZo realm=\"store\", reqtokentemplate=\"\", reason=\"\", locations=\"" + auth + "/tokens\"", new Uri(auth + "/Store/resources"));
                    var enumerator = new ProtocolEnumeratorFactory().CreateInstance();
                    enumerator.Initialise(storeChallenge, TimeSpan.FromHours(8), TimeSpan.FromMinutes(20), null);

                    enumerator.GetProtocolListForService();

                    Assert.Equal(auth + "/protocols/choices", enumerator.ProtocolsServiceUrl);
                    Assert.Equal(auth + "/ExplicitAuth/Login", enumerator.FindProtocol("ExplicitForms").Location);
                }
            }
            finally
            {
                MachineCertificate.Remove();
            }
        }
    }
}
