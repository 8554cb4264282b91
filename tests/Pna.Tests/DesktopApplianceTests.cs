using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using AuthProtocols.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// The desktop appliance site (215) in front of the store and the authentication service as
    /// the README lays them out (the Deployment): the appliance finds the store by discovery.
    /// </summary>
    public class DesktopApplianceTests : IClassFixture<DesktopApplianceTests.Sites>
    {
        private readonly Sites sites;

        public DesktopApplianceTests(Sites sites)
        {
            this.sites = sites;
        }

        public sealed class Sites : Deployment
        {
            public Sites()
            {
                try
                {
                    Appliance = new Site(new[] { "215" }, new[] { "215" }, null, (config, url) => config.Replace("DISCOVERYURL", Store.Server.BaseUrl + "/discovery"));
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            internal Site Appliance { get; private set; }

            public override void Dispose()
            {
                Appliance?.Dispose();
                base.Dispose();
            }
        }

        /// <summary>
        /// Three sign-ins in a row, each from an appliance of its own; the last launches the desktop.
        /// </summary>
        [Fact]
        public void UsersSignInOneAfterAnotherAndTheirDesktopIsLaunched()
        {
            for (int signIn = 0; signIn < 3; signIn++)
            {
                using (var appliance = new Appliance(sites.Appliance.Server.BaseUrl))
                {
                    Assert.Contains("authMethod=\"explicit\"", appliance.Get("/Home/Index"));
                    Assert.Contains("<PostBack>Authentication/LoginAttempt</PostBack>", appliance.Login());

                    string login = appliance.Post("/Authentication/LoginAttempt", AuthenticationService.Credentials("alice", "alice-secret"));
                    Assert.True(login.Contains("<login success=\"true\""), login);
                    if (signIn < 2)
                    {
                        continue;
                    }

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
        }

        [Fact]
        public void EmptyPasswordIsRefused()
        {
            using (var appliance = new Appliance(sites.Appliance.Server.BaseUrl))
            {
                appliance.Login();

                string login = appliance.Post("/Authentication/LoginAttempt", AuthenticationService.Credentials("alice", string.Empty));

                // The form comes back with the explicit core's error text, and the appliance holds no token.
                Assert.Contains("<Text>Enter your password.</Text><Type>error</Type>", login);
                Assert.Contains("<PostBack>Authentication/LoginAttempt</PostBack>", login);
                Assert.Contains("<login success=\"false\"", appliance.Get("/Resources/GetLaunchStatus"));
            }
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
