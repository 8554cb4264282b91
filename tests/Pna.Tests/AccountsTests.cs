using System.IO;
using System.Net;
using System.Net.Http;
using Security.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// The roaming service (006 in its web application): the accounts of its roamingRecords section
    /// with the service records they offer, to users holding a token.
    /// </summary>
    public class AccountsTests
    {
        [Fact]
        public void AccountsListTheirServiceRecordsToSignedInUsers()
        {
            MachineCertificate.Install();
            try
            {
                using (var site = new Site(Path.Combine(Site.Part("006"), "web"), new[] { "196", "006" }, null,
                    (config, url) => config.Replace("THUMBPRINT", MachineCertificate.Thumbprint).Replace("STOREURL", "http://127.0.0.1:1/Store")))
                {
                    string token = Tokens.Issue(Path.Combine(site.Server.Site, "Web.config"), @"EXAMPLE\alice");

                    var accounts = Get(site, "/Accounts", token, "application/vnd.obrotro.roamingaccounts+xml");
                    var account = Get(site, "/Accounts/store?summary", token, "application/vnd.obrotro.roamingaccount+xml");

                    string list = accounts.Content.ReadAsStringAsync().Result;
                    Assert.True(accounts.StatusCode == HttpStatusCode.OK, accounts.StatusCode + list);
                    Assert.Contains("<name>Store</name>", list);
                    Assert.Contains("<Address>http://127.0.0.1:1/Store/discovery</Address>", list);
                    Assert.Contains("<Location>https://gateway.example/</Location>", list);
                    Assert.DoesNotContain("<details>", account.Content.ReadAsStringAsync().Result);
                    Assert.Equal(HttpStatusCode.NotFound, Get(site, "/Accounts/Other", token, "application/vnd.obrotro.roamingaccount+xml").StatusCode);
                    Assert.Equal(HttpStatusCode.Unauthorized, Get(site, "/Accounts", null, "application/vnd.obrotro.roamingaccounts+xml").StatusCode);
                }
            }
            finally
            {
                MachineCertificate.Remove();
            }
        }

        private static HttpResponseMessage Get(Site site, string path, string token, string accept)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, site.Server.BaseUrl + path);
                request.Headers.Accept.ParseAdd(accept);
                if (token != null)
                {
                    request.Headers.TryAddWithoutValidation("Authorization", "ObneZo " + token);
                }
                return client.SendAsync(request).Result;
            }
        }
    }
}
