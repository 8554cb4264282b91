using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;

namespace Pna.Tests
{
    /// <summary>
    /// Tokens that the token service "authsvc" of a site's configuration issues, signed with the test
    /// certificate, as the authentication service issues them to its users.
    /// </summary>
    internal static class Tokens
    {
        public static string Issue(string webConfig, string account)
        {
            ConfigurationUtil.ReadConfigurationFromFile(webConfig);
            var certificates = new CertificateManagerBase { CryptographicSettings = new CryptographicSettingsConfigurationParser().CreateCryptographicSettings() };
            certificates.Add("token", new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates", "token.pfx"), "test", X509KeyStorageFlags.Exportable));
            var service = new Saml11TokenManagerFactory(new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings(), new ClaimsPrincipalFactoryBase(), certificates)
                .CreateTokenManager().Services["authsvc"];
            var principal = service.ClaimsPrincipalFactory.CreatePrincipal(new IdentityBase(account, "Obrotro Explicit Authentication", true), new Obrotro.DeliveryServices.Security.Claims.Claim[0]);
            return service.TokenRequest(principal, new RequestToken { ServiceId = "authsvc", ServiceUrl = "https://localhost:8443/Obrotro", RequestedLifetime = "00:10:00", RequestTokenTemplate = string.Empty }).Token;
        }
    }
}
