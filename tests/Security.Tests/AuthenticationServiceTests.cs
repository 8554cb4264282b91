using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Explicit.Core;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WebApplication;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using WebApplication.Tests;
using Xunit;
using ExplicitCoreModule = Obrotro.DeliveryServices.Authentication.Explicit.Core.DefaultStartupModule.StartupModule;
using ServicesModule = Obrotro.DeliveryServices.Authentication.Services.DefaultStartupModule.StartupModule;

namespace Security.Tests
{
    /// <summary>
    /// The authentication service as the web application serves it (069's web folder, with the
    /// startup modules of 196, 058 and 070). The sign-in itself belongs to the explicit forms
    /// protocol (the next issue's): here the same explicit core and issuing token service, built
    /// by the same startup modules from the same Web.config, issue the primary token in the test
    /// process, and the service does the rest over HTTP.
    /// </summary>
    public class AuthenticationServiceTests : IClassFixture<AuthenticationServiceTests.Service>
    {
        private const string ServiceUrl = "http://127.0.0.1:8080/";

        private readonly Service service;

        public AuthenticationServiceTests(Service service)
        {
            this.service = service;
            ConfigurationUtil.ReadConfigurationFromFile(Path.Combine(service.Server.Site, "Web.config"));
        }

        /// <summary>
        /// The web server, with the signing certificate in the machine store, and the startup
        /// modules run once in this process on the site's Web.config.
        /// </summary>
        public sealed class Service : IDisposable
        {
            public Service()
            {
                MachineCertificate.Install();
                try
                {
                    var web = Path.Combine(Directory.GetDirectories(WebServer.RepositoryRoot, "069_*").Single(), "web");
                    Server = new WebServer(web, AppDomain.CurrentDomain.BaseDirectory);
                    ConfigurationUtil.ReadConfigurationFromFile(Path.Combine(Server.Site, "Web.config"));
                    WindsorServiceLocatorInitializer.Initialize();
                    StartupModulesHelper.RunStartupModules(new IStartupModule[] { new WebApplicationModule(), new ExplicitCoreModule(), new ServicesModule() });
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            internal WebServer Server { get; private set; }

            public HttpClient Client { get; } = new HttpClient();

            public void Dispose()
            {
                Client.Dispose();
                Server?.Dispose();
                MachineCertificate.Remove();
            }
        }

        private HttpResponseMessage Send(HttpMethod method, string path, string token, string accept, RequestToken body = null)
        {
            var request = new HttpRequestMessage(method, service.Server.BaseUrl + path);
            request.Headers.Accept.ParseAdd(accept);
            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", "ObneZo " + token);
            }
            if (body != null)
            {
                var stream = new MemoryStream();
                body.Write(stream);
                request.Content = new ByteArrayContent(stream.ToArray());
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(RequestToken.ContentType);
            }
            return service.Client.SendAsync(request).Result;
        }

        /// <summary>
        /// The explicit core checks the password; the protocols' issuing token service issues the
        /// primary token (a token for the authentication service itself) for the user it names.
        /// </summary>
        private static string SignIn(string user, string password)
        {
            TestDomain.WriteUsers(@"CORP\alice:Secret1");
            AuthenticationResult result = ServiceLocation.GetInstance<ExplicitFactory>().CreateInstance().Authenticate(user, null, password);
            Assert.Equal(AuthenticationStatus.Success, result.AuthenticationStatus);

            var issuing = ServiceLocation.GetInstance<IProtocolChoicesManager>().IssuingTokenService;
            var principal = issuing.ClaimsPrincipalFactory.CreatePrincipal(new IdentityBase(result.UserInfo.UserIdentity, "Obrotro Common Forms 1.0", true), null);
            return issuing.TokenRequest(principal, new RequestToken { ServiceId = "authsvc", ServiceUrl = ServiceUrl, RequestedLifetime = "00:10:00", RequestTokenTemplate = string.Empty }).Token;
        }

        [Fact]
        public void ProtocolsOnOfferAreListedWithTheirLocations()
        {
            var response = Send(HttpMethod.Post, "/protocols/choices", null, "application/vnd.obrotro.requesttokenchoices+xml",
                new RequestToken { ServiceId = "authsvc", ServiceUrl = ServiceUrl, RequestTokenTemplate = string.Empty });

            Assert.Equal(HttpStatusCode.MultipleChoices, response.StatusCode);
            var choices = RequestTokenChoices.Read(response.Content.ReadAsStreamAsync().Result);
            var choice = Assert.Single(choices.Choices);
            Assert.Equal("ExplicitForms", choice.Protocol);
            Assert.Equal(service.Server.BaseUrl + "/ExplicitAuth/Login", choice.Location);
        }

        [Fact]
        public void SignedInUserGetsATokenForTheStoreThatValidatesUntilAltered()
        {
            var response = Send(HttpMethod.Post, "/tokens", SignIn("alice", "Secret1"), "application/vnd.obrotro.requesttokenresponse+xml",
                new RequestToken { ServiceId = "store", ServiceUrl = ServiceUrl + "Store", RequestedLifetime = "00:05:00", RequestTokenTemplate = string.Empty });
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string storeToken = RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token;

            var validated = Send(HttpMethod.Get, "/validate/store", storeToken, "application/vnd.obrotro.claimsidentity+xml");
            Assert.Equal(HttpStatusCode.OK, validated.StatusCode);
            Assert.Contains(@"CORP\alice", validated.Content.ReadAsStringAsync().Result);

            var document = new XmlDocument();
            document.LoadXml(StringCompressor.Decompress(Convert.FromBase64String(storeToken)));
            var conditions = (XmlElement)document.GetElementsByTagName("Conditions", "urn:oasis:names:tc:SAML:1.0:assertion")[0];
            conditions.SetAttribute("NotOnOrAfter", DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            var refused = Send(HttpMethod.Get, "/validate/store", Convert.ToBase64String(StringCompressor.Compress(document.OuterXml)), "application/vnd.obrotro.claimsidentity+xml");
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Contains("reason=\"tokenSignatureNotVerified\"", refused.Headers.WwwAuthenticate.ToString());
        }
    }
}
