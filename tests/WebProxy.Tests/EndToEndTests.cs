/*
 * Drives the web proxy end to end through Browser sessions, one per test, on a ProxyServer that
 * the class fixture starts in front of the Deployment's store, using the store's discovery
 * document. SignIn repeats the page's sequence: a store call, the login form, then the posted
 * credentials. PostBack reads the next url from each form the proxy returns, so the tests follow
 * the forms' own postback urls rather than fixed paths. The tests cover the token challenge, a
 * good and a wrong password, a forced password change, the resource list and an ICA launch.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Pna.Tests;
using Xunit;

namespace WebProxy.Tests
{
    /// <summary>
    /// A browser's calls through the proxy to the store and the authentication service that it
    /// discovers (the Deployment), each test in a browser session of its own.
    /// </summary>
    public partial class EndToEndTests : IClassFixture<EndToEndTests.ProxyDeployment>
    {
        /// <summary>
        /// The forms protocol namespace qualifies every element read from the forms the proxy
        /// returns.
        /// </summary>
        private static readonly XNamespace Forms = AuthProtocols.Tests.AuthenticationService.Forms;
        /// <summary>
        /// An aggregated resource id containing backslashes, which travel as %5C once url-encoded.
        /// </summary>
        private const string Notepad = "Aggregated.Main.\\Accessories\\.Notepad";

        private readonly ProxyDeployment deployment;

        public EndToEndTests(ProxyDeployment deployment)
        {
            this.deployment = deployment;
        }

        /// <summary>
        /// The proxy in front of the Deployment's store, which it finds through the store's
        /// discovery document.
        /// </summary>
        public sealed class ProxyDeployment : Deployment
        {
            public ProxyDeployment()
            {
                // If the proxy fails to start, the fixture is never constructed, so nothing else
                // would dispose it. Dispose is called here to stop the Deployment's servers before
                // rethrowing.
                try
                {
                    Proxy = new ProxyServer(Store.Server.BaseUrl + "/discovery");
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            internal ProxyServer Proxy { get; private set; }

            public override void Dispose()
            {
                // Proxy is null when the constructor failed before it was assigned. The proxy is
                // stopped before the Deployment that it depends on.
                Proxy?.Dispose();
                base.Dispose();
            }
        }

        [Fact]
        public void DiscoveryLeadsTheFirstCallToTheStoresChallengeAndServesItsServiceRecord()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                var first = browser.Send(HttpMethod.Post, "Resources/List");
                // A store call made without a token is answered with the TokenRequired challenge
                // header.
                Assert.Equal("TokenRequired", first.Headers.GetValues("ObrotroWebReceiver-Authenticate").Single());

                SignIn(browser, "alice-secret");
                var record = browser.Send(HttpMethod.Get, "ServiceRecord/GetDocument");
                Assert.Equal("application/vnd.obrotro.receiver.configure", record.Content.Headers.ContentType.MediaType);
                Assert.Equal("Services", XDocument.Parse(record.Content.ReadAsStringAsync().Result).Root.Name.LocalName);
            }
        }

        [Fact]
        public void ExplicitSignInGivesTheSessionTheStoresToken()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                var result = XDocument.Parse(SignIn(browser, "alice-secret")).Root;

                Assert.Equal("success", (string)result.Attribute("result"));
                Assert.Equal("Explicit", (string)result.Attribute("authType"));
                // The user name comes back qualified with its domain.
                Assert.Equal("EXAMPLE\\alice", browser.Post("Authentication/GetUserName"));
            }
        }

        [Fact]
        public void AWrongPasswordGetsTheLoginFormAgainWithAnErrorAndNoToken()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                var again = XDocument.Parse(SignIn(browser, "wrong"));

                // A wrong password keeps the forms conversation going: the result is more-info, an
                // error label is shown, the postback still targets SendGenericForm, and the store
                // still issues its challenge.
                Assert.Equal("more-info", again.Root.Element(Forms + "Result").Value);
                Assert.Contains(again.Descendants(Forms + "Label"), label => (string)label.Element(Forms + "Type") == "error");
                Assert.Equal("Authentication/SendGenericForm", PostBack(again));
                Assert.Equal("TokenRequired", browser.Send(HttpMethod.Post, "Resources/List").Headers.GetValues("ObrotroWebReceiver-Authenticate").Single());
            }
        }

        [Fact]
        public void AnExpiredPasswordIsChangedThroughTheFormsAndTheUserIsSignedIn()
        {
            // Adds a user whose entry marks the password as one that must change. The entry is
            // appended to the authentication site's App_Data before the session opens.
            File.AppendAllText(Path.Combine(deployment.Auth.Server.Site, "App_Data", "users.txt"), "EXAMPLE\\carol:Old1:mustchange\n");
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                var change = XDocument.Parse(SignIn(browser, "Old1", "carol"));
                Assert.Equal("update-credentials", change.Root.Element(Forms + "Result").Value);
                Assert.Equal("Authentication/ChangePassword", PostBack(change));
                Assert.Equal("Authentication/CancelChangePassword", change.Root.Element(Forms + "AuthenticationRequirements").Element(Forms + "CancelPostBack").Value);

                // The change form's fields are posted to the url named by the form. StateContext
                // is sent empty.
                var confirm = XDocument.Parse(browser.Post(PostBack(change), new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "StateContext", string.Empty }, { "oldPassword", "Old1" }, { "newPassword", "New2" }, { "confirmPassword", "New2" }, { "changePasswordBtn", "OK" }
                    })));
                Assert.Equal("Authentication/ChangePasswordConfirm", PostBack(confirm));

                // Confirming the change completes the sign-in. The users file then holds the new
                // password, which shows that the change reached the authentication service.
                var result = XDocument.Parse(browser.Post(PostBack(confirm), new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "StateContext", string.Empty }, { "changePasswordConfirmBtn", "OK" }
                    }))).Root;
                Assert.Equal("success", (string)result.Attribute("result"));
                Assert.Contains("EXAMPLE\\carol:New2", File.ReadAllText(Path.Combine(deployment.Auth.Server.Site, "App_Data", "users.txt")));
            }
        }

        [Fact]
        public void SignedInUserGetsTheirResourcesAsJson()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                SignIn(browser, "alice-secret");

                var list = browser.Post("Resources/List");

                Assert.Contains("\"name\":\"Notepad\"", list);
                // In the JSON, the slash in launchurl is escaped, and the id's backslashes appear
                // url-encoded.
                Assert.Contains("\"launchurl\":\"Resources\\/LaunchIca?id=Aggregated.Main.%5CAccessories%5C.Notepad\"", list);
                Assert.Contains("\"name\":\"Alice's Desktop\"", list);
                Assert.Contains("\"isdesktop\":true", list);
            }
        }

        [Fact]
        public void ALaunchedResourceComesBackAsItsIcaFile()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                SignIn(browser, "alice-secret");
                browser.Post("Resources/List");

                Assert.Contains("status=\"success\"", browser.Post("Resources/GetLaunchStatus?id=" + WebUtility.UrlEncode(Notepad)));
                var ica = browser.Send(HttpMethod.Get, "Resources/LaunchIca?id=" + WebUtility.UrlEncode(Notepad));

                Assert.Equal("application/x-ica", ica.Content.Headers.ContentType.MediaType);
                string file = ica.Content.ReadAsStringAsync().Result;
                Assert.Contains("Address=192.0.2.11:1494", file);
                Assert.Contains("InitialProgram=#Notepad", file);
            }
        }

        /// <summary>
        /// As the page does it: a store call answered with the challenge, the login form, the
        /// user's credentials posted back; returns the proxy's last answer.
        /// </summary>
        private static string SignIn(Browser browser, string password, string user = "alice")
        {
            // This store call draws the challenge that starts the forms conversation. Its response
            // is not needed.
            browser.Send(HttpMethod.Post, "Resources/List");
            var form = XDocument.Parse(browser.Post("Authentication/Login"));
            // The credentials go to whatever postback url the login form names.
            return browser.Post(PostBack(form), AuthProtocols.Tests.AuthenticationService.Fields(user, password));
        }

        private static string PostBack(XDocument form)
        {
            // A form without AuthenticationRequirements or PostBack makes this throw, which fails
            // the calling test.
            return form.Root.Element(Forms + "AuthenticationRequirements").Element(Forms + "PostBack").Value;
        }
    }
}
