/*
 * Starts a site with its configuration placeholders filled in and takes a token from the shared
 * authentication fixture for the site's /Accounts URL. It then issues GET requests, each with an
 * Accept media type and an optional Authorization header, and checks the account list, a summary,
 * an unknown account and an anonymous request.
 */
using System.Net;
using System.Net.Http;
using AuthProtocols.Tests;
using Security.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// The roaming service (006 in its web application): the accounts of its roamingRecords section
    /// with the service records they offer, to users holding a token of the authentication service.
    /// </summary>
    public class AccountsTests : IClassFixture<AuthenticationService>
    {
        /// <summary>
        /// xUnit injects one AuthenticationService and shares it across every test in this class.
        /// </summary>
        private readonly AuthenticationService authentication;

        public AccountsTests(AuthenticationService authentication)
        {
            this.authentication = authentication;
        }

        [Fact]
        public void AccountsListTheirServiceRecordsToSignedInUsers()
        {
            // Fills in the certificate thumbprint and a store URL on port 1. It also moves the
            // site's configured address to the URL the site actually runs on and points
            // authentication at the fixture's server.
            using (var site = new Site(new[] { "006" }, new[] { "196", "006" }, null, (config, url) => config.Replace("THUMBPRINT", MachineCertificate.Thumbprint)
                .Replace("STOREURL", "http://127.0.0.1:1/Store").Replace("http://127.0.0.1:8082", url).Replace("http://127.0.0.1:8080", authentication.Server.BaseUrl)))
            {
                // The token is requested for the /Accounts URL on this site's own base address.
                string token = authentication.TokenFor(site.Server.BaseUrl + "/Accounts");

                var accounts = Get(site, "/Accounts", token, "application/vnd.obrotro.roamingaccounts+xml");
                var account = Get(site, "/Accounts/store?summary", token, "application/vnd.obrotro.roamingaccount+xml");

                string list = accounts.Content.ReadAsStringAsync().Result;
                // The response body is appended to the failure message so that a non-OK status
                // shows what the server returned.
                Assert.True(accounts.StatusCode == HttpStatusCode.OK, accounts.StatusCode + list);
                Assert.Contains("<name>Store</name>", list);
                // The service record address is the STOREURL value followed by /discovery.
                Assert.Contains("<Address>http://127.0.0.1:1/Store/discovery</Address>", list);
                Assert.Contains("<Location>https://gateway.example/</Location>", list);
                Assert.DoesNotContain("<details>", account.Content.ReadAsStringAsync().Result);
                // An unknown account name gives 404, and a request without a token gives 401.
                Assert.Equal(HttpStatusCode.NotFound, Get(site, "/Accounts/Other", token, "application/vnd.obrotro.roamingaccount+xml").StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, Get(site, "/Accounts", null, "application/vnd.obrotro.roamingaccounts+xml").StatusCode);
            }
        }

        /// <summary>
        /// Sends one blocking GET with the given Accept type. The Authorization header uses the
        /// ObneZo scheme and is added only when token is not null.
        /// </summary>
        private static HttpResponseMessage Get(Site site, string path, string token, string accept)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, site.Server.BaseUrl + path);
                request.Headers.Accept.ParseAdd(accept);
                if (token != null)
                {
                    // TryAddWithoutValidation adds the header text as written, without parsing it
                    // against the header's format.
                    request.Headers.TryAddWithoutValidation("Authorization", "ObneZo " + token);
                }
                return client.SendAsync(request).Result;
            }
        }
    }
}
