/*
 * Exercises the store end to end over HTTP. A StoreSite fixture prepares farm data, starts a farm
 * server when asked, and lays out and serves the site; each test class shares one fixture through
 * IClassFixture. StoreTestBase supplies SignIn, which issues a token from the served site's own
 * Web.config, and Send, which attaches that token and the media types. List and LaunchIca wrap
 * Send for the two main calls. The fixture must exist before SignIn runs, because SignIn reads the
 * site folder that the fixture served.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using FarmXmlService;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesHelpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Pna.Tests;
using Security.Tests;
using WebApplication.Tests;
using Xunit;

namespace Store.Tests
{
    /// <summary>
    /// The store as the web application serves it (104's web folder: 196 with the WING, ResourcesCommon
    /// and DazzleResources startup modules) over HTTP on loopback, in front of a stand-in farm that
    /// trusts the store's pass-through logons. The user signs in with a token that the token service
    /// code issues in this process, as the authentication service would.
    /// </summary>
    public abstract class StoreTestBase
    {
        /// <summary>
        /// The class fixture shared by every test in a class; its Server gives both the site folder
        /// and the base URL.
        /// </summary>
        private readonly StoreSite store;

        protected StoreTestBase(StoreSite store)
        {
            this.store = store;
        }

        /// <summary>
        /// The store laid out from 104's web folder, with its farms (the stand-in for both, or a
        /// closed port when the farm is down), the token certificate in the machine store, and served.
        /// </summary>
        public class StoreSite : IDisposable
        {
            /// <summary>
            /// The subscription store service that the store's configuration names; with none
            /// given, the store names a port where none answers.
            /// </summary>
            private const string SubscriptionStoreUri = "net.tcp://127.0.0.1:9010/Obrotro/SubscriptionsStore/Store";

            /// <summary>
            /// If any step after the certificate install throws, the partly built fixture is torn
            /// down here, because xUnit cannot dispose an object whose constructor failed.
            /// </summary>
            protected StoreSite(bool farmUp, Uri subscriptionStore = null)
            {
                MachineCertificate.Install();
                try
                {
                    // FarmData.Load reads from a path, so farm.xml, with Farm1 marked
                    // trustRequests, goes to a uniquely named temp file. That file is deleted
                    // straight after, including when the farm is down and the file was never
                    // loaded.
                    string farmData = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N") + ".xml");
                    File.WriteAllText(farmData, File.ReadAllText(Path.Combine(WebServer.RepositoryRoot, "stubs", "FarmXmlService", "farm.xml"))
                        .Replace("<Farm name=\"Farm1\">", "<Farm name=\"Farm1\" trustRequests=\"true\">"));
                    // Farm stays null when the farm is down; Dispose copes with that through the
                    // null-conditional call.
                    Farm = farmUp ? new FarmServer(WebServer.FreePort(), FarmData.Load(farmData)) : null;
                    File.Delete(farmData);

                    // With the farm down, the store is pointed at a fresh port on which nothing is
                    // started, so its farm calls find no listener.
                    int farmPort = farmUp ? Farm.Port : WebServer.FreePort();
                    // The callback edits the configuration text before passing it, with the URL
                    // and farm port, to Site.Store. The subscription store address is replaced
                    // only when one was given; otherwise the configured net.tcp address is kept.
                    Site = new Site(new[] { "104" }, new[] { "196", "104", "174" }, null, (config, url) =>
                        Site.Store(subscriptionStore == null ? config : config.Replace(SubscriptionStoreUri, subscriptionStore.ToString()), url, farmPort));
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            internal FarmServer Farm { get; private set; }

            internal Site Site { get; private set; }

            internal WebServer Server
            {
                get { return Site.Server; }
            }

            public HttpClient Client { get; } = new HttpClient();

            public void Dispose()
            {
                // Teardown runs roughly in reverse of setup: client, site, farm, then the machine
                // certificate last.
                Client.Dispose();
                Site?.Dispose();
                Farm?.Dispose();
                MachineCertificate.Remove();
            }
        }

        /// <summary>
        /// A token for a user of the farm, signed in with Windows pass-through (user and group SIDs),
        /// from the token service that the store's own configuration describes.
        /// </summary>
        protected string SignIn(string account)
        {
            // This has to come first: the settings parsers below take no file argument, so they
            // build their settings from the configuration loaded here.
            ConfigurationUtil.ReadConfigurationFromFile(Path.Combine(store.Server.Site, "Web.config"));
            var certificates = new CertificateManagerBase { CryptographicSettings = new CryptographicSettingsConfigurationParser().CreateCryptographicSettings() };
            // The signing certificate is registered under the name token and loaded as exportable
            // from the test output folder.
            certificates.Add("token", new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates", "token.pfx"), "test", X509KeyStorageFlags.Exportable));
            // Only the authsvc service of the token manager is used, matching the ServiceId in the
            // request below.
            var service = new Saml11TokenManagerFactory(new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings(), new ClaimsPrincipalFactoryBase(), certificates)
                .CreateTokenManager().Services["authsvc"];
            // A security identifier claim carrying the user's SID and two group SIDs, as a Windows
            // pass-through logon supplies them.
            var sid = SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, "authsvc", "authsvc", "S-1-5-21-1004336348-1177238915-682003330-1001", new[] { "S-1-1-0", "S-1-5-11" });
            var principal = service.ClaimsPrincipalFactory.CreatePrincipal(new IdentityBase(account, "Obrotro Windows Authentication 1.0", true), new[] { sid });
            // The token is requested for the store's base URL with a trailing slash, with a
            // ten-minute lifetime and an empty template.
            var response = service.TokenRequest(principal, new RequestToken { ServiceId = "authsvc", ServiceUrl = store.Server.BaseUrl + "/", RequestedLifetime = "00:10:00", RequestTokenTemplate = string.Empty });
            // Fails here rather than later, where an invalid token would only show up as an
            // unauthorized response.
            Assert.True(response.IsValid);
            return response.Token;
        }

        protected HttpResponseMessage Send(HttpMethod method, string url, string token, string accept, string contentType = null, string body = null)
        {
            // Relative paths get the base URL prepended; absolute links taken from the resources
            // document, such as icon URLs, are used as they are.
            var request = new HttpRequestMessage(method, url.StartsWith("http") ? url : store.Server.BaseUrl + url);
            request.Headers.Accept.ParseAdd(accept);
            if (token != null)
            {
                // TryAddWithoutValidation lets the custom scheme through unchecked; a null token
                // sends no header, which the refusal test relies on.
                request.Headers.TryAddWithoutValidation("Authorization", "ObneZo " + token);
            }
            if (body != null)
            {
                // When a body is given a content type must be given too, since a
                // MediaTypeHeaderValue built from null throws.
                request.Content = new StringContent(body);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            }
            // Blocks on the response, because the tests are synchronous.
            return store.Client.SendAsync(request).Result;
        }

        protected ResourcesDto List(string token)
        {
            var response = Send(HttpMethod.Get, "/Resources/List", token, "application/vnd.obrotro.resources+xml");
            string xml = response.Content.ReadAsStringAsync().Result;
            // The failure message carries the status and the body, so a refused list shows its
            // reason.
            Assert.True(response.StatusCode == HttpStatusCode.OK, response.StatusCode + ": " + xml);
            return ResourcesParser.ParseResources(xml);
        }

        protected HttpResponseMessage LaunchIca(string url, string token)
        {
            // The launch body names only a client device.
            return Send(HttpMethod.Post, url, token, "application/vnd.obrotro.launchdata+xml", "application/vnd.obrotro.launchparams+xml",
                "<launchparams xmlns=\"http://obrotro.com/delivery-services/1-0/launchparams\"><clientName>device1</clientName></launchparams>");
        }
    }

    /// <summary>
    /// All tests in this class share one store whose farm is up and whose subscription address is
    /// left as configured.
    /// </summary>
    public class StoreWebTests : StoreTestBase, IClassFixture<StoreWebTests.Store>
    {
        public StoreWebTests(Store store) : base(store)
        {
        }

        public sealed class Store : StoreSite
        {
            public Store() : base(true)
            {
            }
        }

        [Fact]
        public void ListsTheSignedInUsersResourcesWithTheirIcons()
        {
            string alice = SignIn(@"EXAMPLE\alice");
            var resources = List(alice);

            // Titles are sorted, because the listing order is not asserted; another user, bob,
            // sees only Notepad.
            Assert.Equal(new[] { "Alice's Desktop", "Calculator", "Notepad", "Report" }, resources.Resources.Select(r => r.GetTitle()).OrderBy(t => t));
            Assert.Equal(new[] { "Notepad" }, List(SignIn(@"EXAMPLE\bob")).Resources.Select(r => r.GetTitle()));
            var icon = Send(HttpMethod.Get, resources.Resources.Single(r => r.GetTitle() == "Notepad").GetIcon().Url, alice, "image/vnd.microsoft.icon");
            Assert.Equal(HttpStatusCode.OK, icon.StatusCode);
            // The first four bytes of an ICO file are a zero reserved word followed by type 1, so
            // the icon route returned icon data rather than an error page.
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, icon.Content.ReadAsByteArrayAsync().Result.Take(4));
        }

        [Fact]
        public void LaunchOfAListedResourceReturnsItsIcaFile()
        {
            string alice = SignIn(@"EXAMPLE\alice");
            var notepad = List(alice).Resources.Single(r => r.GetTitle() == "Notepad");

            var response = LaunchIca(notepad.GetLaunchIca().Url, alice);

            string launch = response.Content.ReadAsStringAsync().Result;
            Assert.Contains("status=\"success\"", launch);
            // The server address and initial program come from the farm's launch answer.
            Assert.Contains("Address=192.0.2.11:1494", launch);
            Assert.Contains("InitialProgram=#Notepad", launch);
        }

        /// <summary>
        /// The store's subscriptions go through the subscription store service that its
        /// configuration names; when that does not answer, the list says so and a subscription is
        /// refused as unavailable.
        /// </summary>
        [Fact]
        public void SubscriptionsAreUnavailableWithoutTheSubscriptionStore()
        {
            string alice = SignIn(@"EXAMPLE\alice");
            var resources = List(alice);
            // This fixture passes no subscription store, so the configured net.tcp address is
            // used, and no service answers there.
            Assert.Equal(SubscriptionsStatusDto.Unavailable, resources.GetSubscriptionsStatus());

            // The subscription URL is taken from the resource's own subscription action link.
            var subscribe = Send(HttpMethod.Post, resources.Resources.Single(r => r.GetTitle() == "Notepad").GetSubscriptionActions().Url, alice,
                "application/vnd.obrotro.subscriptionresult+xml", "application/vnd.obrotro.subscriptionupdate+xml",
                "<subscriptionupdate xmlns=\"http://obrotro.com/delivery-services/2-0/subscriptions\" updateType=\"subscribe\" />");
            Assert.Equal(HttpStatusCode.ServiceUnavailable, subscribe.StatusCode);
        }

        [Fact]
        public void RefusesUnknownResourcesAndRequestsWithoutAToken()
        {
            var withoutToken = Send(HttpMethod.Get, "/Resources/List", null, "application/vnd.obrotro.resources+xml");
            Assert.Equal(HttpStatusCode.Unauthorized, withoutToken.StatusCode);
            // Without a token the store answers 401, and its WWW-Authenticate challenge gives
            // notoken as the reason.
            Assert.Contains("reason=\"notoken\"", withoutToken.Headers.WwwAuthenticate.ToString());

            // The id is sanitised the same way the store sanitises its ids, and the test expects
            // no resource under it, hence 404 with the error reason header.
            var unknown = LaunchIca("/Resources/LaunchIca/" + IdSanitiser.GetSanitisedId("Aggregated.Main.\\Games\\.Solitaire"), SignIn(@"EXAMPLE\alice"));
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
            Assert.Equal("ResourceNotFound", unknown.Headers.GetValues("X-Obrotro-Error-Reason").Single());
        }
    }

    /// <summary>
    /// The store whose farm does not answer: the list is empty and says so, and a subscription
    /// cannot be looked up.
    /// </summary>
    public class UnreachableFarmTests : StoreTestBase, IClassFixture<UnreachableFarmTests.StoreWithoutFarm>
    {
        public UnreachableFarmTests(StoreWithoutFarm store) : base(store)
        {
        }

        public sealed class StoreWithoutFarm : StoreSite
        {
            /// <summary>
            /// Builds the store with the farm down and without a subscription store override.
            /// </summary>
            public StoreWithoutFarm() : base(false)
            {
            }
        }

        [Fact]
        public void ListIsEmptyAndSubscribingIsUnavailable()
        {
            string alice = SignIn(@"EXAMPLE\alice");

            var resources = List(alice);
            Assert.Empty(resources.Resources);
            // An unreachable farm gives an empty list and marks the result type Empty rather than
            // failing the request.
            Assert.Equal(EnumerationResultTypeDto.Empty, resources.GetEnumerationResultType());

            // The URL is built by hand because an empty list offers no subscription link to
            // follow.
            var subscribe = Send(HttpMethod.Post, "/Subscriptions/" + IdSanitiser.GetSanitisedId("Aggregated.Main.\\Accessories\\.Notepad"), alice,
                "application/vnd.obrotro.subscriptionresult+xml", "application/vnd.obrotro.subscriptionupdate+xml",
                "<subscriptionupdate xmlns=\"http://obrotro.com/delivery-services/2-0/subscriptions\" updateType=\"subscribe\" />");
            Assert.Equal(HttpStatusCode.ServiceUnavailable, subscribe.StatusCode);
        }
    }
}
