using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using AuthProtocols.Tests;
using FarmXmlService;
using Security.Tests;
using WebApplication.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// The desktop appliance site (215) in front of the store (104's web folder with the service
    /// record feature, so that the appliance finds it by discovery) and the authentication service
    /// (069 with the explicit forms protocol and the credential wallet, as AuthProtocols.Tests
    /// serves it), with the stand-in farm behind the store.
    /// </summary>
    public class DesktopApplianceTests : IClassFixture<DesktopApplianceTests.Sites>
    {
        private readonly Sites sites;

        public DesktopApplianceTests(Sites sites)
        {
            this.sites = sites;
        }

        public sealed class Sites : IDisposable
        {
            public Sites()
            {
                try
                {
                    Authentication = new AuthenticationService();
                    string farmData = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N") + ".xml");
                    File.WriteAllText(farmData, File.ReadAllText(Path.Combine(WebServer.RepositoryRoot, "stubs", "FarmXmlService", "farm.xml"))
                        .Replace("domain=\"EXAMPLE\" password=\"alice-secret\"", "domain=\"CORP\" password=\"Secret1\""));
                    Farm = new FarmServer(WebServer.FreePort(), FarmData.Load(farmData));
                    File.Delete(farmData);
                    Store = new Site(Path.Combine(Site.Part("104"), "web"), new[] { "196", "104", "174" }, new[] { Path.Combine(Site.Part("174"), "feature") }, ConfigureStore);
                    Appliance = new Site(Path.Combine(Site.Part("215"), "web"), new[] { "215" }, null,
                        (config, url) => config.Replace("DISCOVERYURL", Store.Server.BaseUrl + "/discovery"));
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            internal AuthenticationService Authentication { get; private set; }

            internal FarmServer Farm { get; private set; }

            internal Site Store { get; private set; }

            internal Site Appliance { get; private set; }

            public void Dispose()
            {
                Appliance?.Dispose();
                Store?.Dispose();
                Farm?.Dispose();
                Authentication?.Dispose();
            }

            /// <summary>
            /// The store's farm, token certificate and audience, its discovery document (its endpoints
            /// route and those of the authentication service), and the credential wallet that keeps
            /// the passwords of the tokens it reads.
            /// </summary>
            private string ConfigureStore(string config, string url)
            {
                string record = "&lt;Service xmlns=&quot;http://www.obrotro.com/ServiceRecord&quot; type=&quot;Store&quot;&gt;&lt;SRID&gt;1&lt;/SRID&gt;&lt;Name&gt;Store&lt;/Name&gt;&lt;/Service&gt;";
                return config.Replace("FARM1", "127.0.0.1:" + Farm.Port).Replace("THUMBPRINT", MachineCertificate.Thumbprint)
                    .Replace("LOGOFFTICKETKEY", Guid.NewGuid().ToString("N")).Replace("<subscriptionsStoreClient enabled=\"true\">", "<subscriptionsStoreClient enabled=\"false\">")
                    .Replace("https://localhost:8443/Obrotro/Authentication", Authentication.ServiceUrl + "tokens")
                    .Replace("<add url=\"https://localhost:8443/\" />", "<add url=\"" + url + "/\" />")
                    .Replace("<discovery serviceRecord=\"\" storeendpoint=\"\" authendpoint=\"\" />",
                        "<discovery serviceRecord=\"" + record + "\" storeendpoint=\"" + url + "/endpoints/v1\" authendpoint=\"" + Authentication.ServiceUrl + "endpoints/v1\" />")
                    .Replace("<add name=\"discovery\" url=\"discovery\">",
                        "<add name=\"endpoints\" url=\"endpoints/v1\" endpointId=\"Endpoints\"><defaults><add name=\"controller\" value=\"Endpoints\" /><add name=\"action\" value=\"Endpoints\" /></defaults></add><add name=\"discovery\" url=\"discovery\">")
                    .Replace("</sectionGroup>", "<section name=\"credentialWalletClient\" type=\"Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.CredentialWalletClientSection, Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration\" /></sectionGroup>")
                    .Replace("</obrotro.deliveryservices>", "<credentialWalletClient><clientEndpoint uri=\"net.tcp://127.0.0.1:" + Authentication.Wallet.Port
                        + "/Obrotro/CredentialWallet\" authenticationMode=\"windows\" portSharingEnabled=\"false\" /></credentialWalletClient></obrotro.deliveryservices>");
            }
        }

        [Fact]
        public void UserSignsInAndTheirDesktopIsLaunched()
        {
            using (var appliance = new Appliance(sites.Appliance.Server.BaseUrl))
            {
                Assert.Contains("authMethod=\"explicit\"", appliance.Get("/Home/Index"));
                Assert.Contains("<PostBack>Authentication/LoginAttempt</PostBack>", appliance.Login());

                string login = appliance.Post("/Authentication/LoginAttempt", Credentials("Secret1"));
                Assert.True(login.Contains("<login success=\"true\""), login);

                // The appliance shows no choice of desktops: the status page picks the user's desktop
                // and names the launcher, which launches it and names the ICA file to fetch.
                string status = appliance.Get("/Resources/GetLaunchStatus");
                string launcher = WebUtility.HtmlDecode(WebUtility.HtmlDecode(Regex.Match(status, "launcherUrl=\"([^\"]*)\"").Groups[1].Value)).Replace("../", "/");
                Assert.True(launcher.StartsWith("/Resources/Launcher?CTX_Application="), status);
                string launch = appliance.Get(launcher + "&LaunchId=1");
                string ica = WebUtility.HtmlDecode(Regex.Match(launch, "launchUrl=\"([^\"]*)\"").Groups[1].Value);
                Assert.True(launch.Contains("success=\"true\""), launch);

                string icaFile = appliance.Get("/Resources/" + ica);
                Assert.True(icaFile.Contains("Address=192.0.2.21:1494"), icaFile);
            }
        }

        [Fact]
        public void EmptyPasswordIsRefused()
        {
            using (var appliance = new Appliance(sites.Appliance.Server.BaseUrl))
            {
                appliance.Login();

                string login = appliance.Post("/Authentication/LoginAttempt", Credentials(string.Empty));

                // The form comes back with the explicit core's error, and the appliance holds no token.
                Assert.Contains("<Text>ExplicitCore:PasswordCanNotBeEmpty</Text><Type>error</Type>", login);
                Assert.Contains("<PostBack>Authentication/LoginAttempt</PostBack>", login);
                Assert.Contains("<login success=\"false\"", appliance.Get("/Resources/GetLaunchStatus"));
            }
        }

        private static Dictionary<string, string> Credentials(string password)
        {
            return new Dictionary<string, string> { { "StateContext", string.Empty }, { "username", "alice" }, { "domain", "CORP" }, { "password", password }, { "saveCredentials", "false" }, { "loginBtn", "Log On" } };
        }

        /// <summary>
        /// The appliance's browser: it keeps the site's cookies and sends back its CSRF token.
        /// </summary>
        private sealed class Appliance : IDisposable
        {
            private readonly CookieContainer cookies = new CookieContainer();
            private readonly HttpClient client;
            private readonly string baseUrl;

            public Appliance(string baseUrl)
            {
                this.baseUrl = baseUrl;
                client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false });
                client.DefaultRequestHeaders.UserAgent.ParseAdd("Appliance/1.0");
            }

            /// <summary>
            /// The sign-in form; the site finds the store by discovery once it has started, so the
            /// first attempts may come before it knows where the store is.
            /// </summary>
            public string Login()
            {
                string form = Get("/Authentication/Login");
                for (int attempt = 0; attempt < 20 && form.Contains("fatalerror"); attempt++)
                {
                    System.Threading.Thread.Sleep(250);
                    form = Get("/Authentication/Login");
                }
                return form;
            }

            public string Get(string path)
            {
                return Send(new HttpRequestMessage(HttpMethod.Get, baseUrl + path));
            }

            public string Post(string path, IDictionary<string, string> form)
            {
                return Send(new HttpRequestMessage(HttpMethod.Post, baseUrl + path) { Content = new FormUrlEncodedContent(form) });
            }

            private string Send(HttpRequestMessage request)
            {
                var csrf = cookies.GetCookies(new Uri(baseUrl))["CsrfToken"];
                if (csrf != null)
                {
                    request.Headers.Add("Csrf-Token", Uri.UnescapeDataString(csrf.Value));
                }
                var response = client.SendAsync(request).Result;
                return ((int)response.StatusCode) + " " + response.Content.ReadAsStringAsync().Result;
            }

            public void Dispose()
            {
                client.Dispose();
            }
        }
    }
}
