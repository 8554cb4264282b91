/*
 * Each test builds a token manager from a freshly written tokens configuration and one test
 * certificate, then drives the "authsvc" token service. It either issues a token for a fixed
 * principal and reads it back, or forges or edits a token and expects a specific exception. The
 * constructor writes and loads the configuration before the parsers read it. Alice and Issue
 * supply the principal and the issued token that the tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Saml11;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The token service as the web application builds it from its configuration: it issues a
    /// signed SAML 1.1 token and reads back only the tokens it issued, unaltered and unexpired.
    /// </summary>
    public class TokenServiceTests
    {
        private const string ServiceUrl = "https://localhost:8443/Obrotro/Store";

        private readonly ITokenManager manager;

        private readonly ITokenService service;

        public TokenServiceTests()
        {
            // xUnit constructs the class once per test, so every test rewrites and reloads
            // tokens.config. The signingId, encipherId, decipherId and verifyId attributes all
            // name "token", the certificate id added below.
            TestConfiguration.Load("tokens",
                "<sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"tokenManager\" type=\"Obrotro.DeliveryServices.Security.Tokens.Configuration.TokenManagerSection, Obrotro.DeliveryServices.Security\" />" +
                "</sectionGroup>",
                "<obrotro.deliveryservices><tokenManager><tokenServices>" +
                "<add id=\"authsvc\" displayName=\"Authentication Service\">" +
                "<relyingParties signingId=\"token\" defaultLifetime=\"00:20:00\" maxLifetime=\"08:00:00\"><add id=\"authsvc\" encipherId=\"token\" /></relyingParties>" +
                "<trustedIssuers decipherId=\"token\"><add id=\"authsvc\" location=\"https://localhost:8443/Obrotro/Authentication\" verifyId=\"token\" /></trustedIssuers>" +
                "<audiences><add url=\"https://localhost:8443/\" /></audiences>" +
                "</add></tokenServices></tokenManager></obrotro.deliveryservices>");

            // The private key must be present in token.pfx for signing. Exportable lets the key be
            // exported from the loaded certificate.
            var certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates", "token.pfx"), "test", X509KeyStorageFlags.Exportable);
            var certificates = new CertificateManagerBase { CryptographicSettings = new CryptographicSettingsConfigurationParser().CreateCryptographicSettings() };
            // The id "token" has to match every certificate id in the tokenManager section, or the
            // service finds no certificate.
            certificates.Add("token", certificate);

            // The settings parser reads the section loaded above, so this line has to come after
            // TestConfiguration.Load.
            manager = new Saml11TokenManagerFactory(new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings(), new ClaimsPrincipalFactoryBase(), certificates).CreateTokenManager();
            service = manager.Services["authsvc"];
        }

        private IClaimsPrincipal Alice()
        {
            // The claim is issued by "authsvc", the same service that signs the token, so it
            // travels inside its own token.
            var claims = new[] { new Claim(null, "uri:test.claim.role", "admin", "string", "authsvc", "authsvc", null) };
            return service.ClaimsPrincipalFactory.CreatePrincipal(new IdentityBase(@"CORP\alice", "Obrotro Common Forms 1.0", true), claims);
        }

        private string Issue()
        {
            // A 10-minute request lies under the 8-hour maxLifetime, so it should be honoured
            // instead of the 20-minute defaultLifetime.
            var response = service.TokenRequest(Alice(), new RequestToken { ServiceId = "authsvc", ServiceUrl = ServiceUrl, RequestedLifetime = "00:10:00", RequestTokenTemplate = string.Empty });
            Assert.True(response.IsValid);
            return response.Token;
        }

        [Fact]
        public void IssuedTokenIsReadBackWithItsPrincipalAndClaims()
        {
            string serialized = Issue();

            // The manager must route a serialized token back to the very instance that issued it.
            Assert.Same(service, manager.Services.ServiceForToken(serialized));
            IToken token = service.Deserialize(serialized);
            Assert.Equal(@"CORP\alice", token.Principal.Name);
            Assert.Equal(ServiceUrl, token.ServiceUrl);
            // Single fails if the role claim is lost or duplicated on the round trip.
            Assert.Equal("admin", Claim.FindClaims(token.Principal.Claims, "uri:test.claim.role").Single().Value);
            // A 10-minute request gives a window of 9 to 11 minutes. The 20-minute default would
            // fall outside that range.
            Assert.InRange(token.Expiry - token.Start, TimeSpan.FromMinutes(9), TimeSpan.FromMinutes(11));
        }

        [Fact]
        public void AlteredTokenIsRefused()
        {
            var document = new XmlDocument();
            // An issued token is Base64 over compressed XML, so it is unpacked to reach the SAML
            // assertion.
            document.LoadXml(StringCompressor.Decompress(Convert.FromBase64String(Issue())));
            var conditions = (XmlElement)document.GetElementsByTagName("Conditions", "urn:oasis:names:tc:SAML:1.0:assertion")[0];
            // Pushing NotOnOrAfter 30 days ahead without re-signing leaves the signature over the
            // old values. Deserialize must then reject the token on its signature.
            conditions.SetAttribute("NotOnOrAfter", DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            string altered = Convert.ToBase64String(StringCompressor.Compress(document.OuterXml));

            Assert.Throws<SignatureNotVerifiedException>(() => service.Deserialize(altered));
        }

        [Fact]
        public void ExpiredTokenIsRefused()
        {
            var relyingParty = service.RelyingParties["authsvc"];
            var start = DateTime.UtcNow.AddHours(-2);
            // The token starts two hours ago and ends one hour after its start, so it expired an
            // hour ago. It is built with the service's own relying party, so its expiry is the
            // only thing wrong with it.
            string expired = new Token("authsvc", Alice(), start, start.AddHours(1), ServiceUrl, string.Empty, relyingParty, null).Serialize();

            Assert.Throws<ExpiredException>(() => service.Deserialize(expired));
        }

        [Fact]
        public void TokenForAnotherAudienceIsRefused()
        {
            var relyingParty = service.RelyingParties["authsvc"];
            string foreign = new Token("authsvc", Alice(), DateTime.UtcNow.AddHours(1), "https://elsewhere.example/", string.Empty, relyingParty, null).Serialize();

            Assert.Throws<InvalidAudienceException>(() => service.Deserialize(foreign));
        }

        [Fact]
        public void TokenIsReadBackAndValidInAZoneAheadOfUtc()
        {
            // The old TZ value is kept so that finally can restore it, including the unset case
            // (null).
            string zone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                // TimeZoneInfo caches the local zone, so the cache is cleared to make the new TZ
                // take effect.
                TimeZoneInfo.ClearCachedData();
                // This checks that the switch took effect: Tokyo is 9 hours ahead of UTC.
                Assert.InRange(DateTime.Now - DateTime.UtcNow, TimeSpan.FromHours(8.9), TimeSpan.FromHours(9.1));

                // Issuing and validating in a zone ahead of UTC catches local times mistaken for
                // UTC. Such a mix-up would make a fresh token look expired or not yet valid.
                Assert.True(service.Deserialize(Issue()).IsValid());
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                // The cache is cleared again so that later tests see the process's original zone.
                TimeZoneInfo.ClearCachedData();
            }
        }
    }
}
