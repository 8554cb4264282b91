/*
 * Runs the web proxy against a discovery URL on a port where nothing listens. It checks what the
 * proxy still serves, what it refuses, and how it checks the HTTPS marker and the CSRF token on
 * each call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using WebApplication.Tests;
using Xunit;

namespace WebProxy.Tests
{
    public class ProxyTests
    {
        [Fact]
        public void ProxyStartsFromItsWebConfigAndRefusesStoreCallsUntilDiscoveryWorks()
        {
            // FreePort returns a port that was free a moment ago, so store discovery fails.
            using (var proxy = new ProxyServer("http://127.0.0.1:" + WebServer.FreePort() + "/discovery"))
            using (var browser = proxy.OpenBrowser())
            {
                var page = browser.Send(HttpMethod.Get, "");
                Assert.Equal(HttpStatusCode.OK, page.StatusCode);
                // The start page is served and forbids framing.
                Assert.Equal("DENY", page.Headers.GetValues("X-FRAME-OPTIONS").Single());

                // Store calls fail while discovery cannot be reached, and the log says why.
                Assert.Equal(HttpStatusCode.InternalServerError, browser.Send(HttpMethod.Post, "Resources/List").StatusCode);
                Assert.Contains("The Web Receiver application has started", proxy.Log);
                Assert.Contains("store discovery service", proxy.Log);
            }
        }

        [Fact]
        public void ProxyRefusesCallsThatLackTheHttpsMarkerOrCarryAnotherCsrfToken()
        {
            using (var proxy = new ProxyServer("http://127.0.0.1:" + WebServer.FreePort() + "/discovery"))
            using (var browser = proxy.OpenBrowser())
            {
                // The first call of a session makes its CSRF token; a login without a store challenge fails.
                var first = browser.Send(HttpMethod.Post, "Authentication/Login");
                Assert.Contains("message=\"fatalerror\"", first.Content.ReadAsStringAsync().Result);

                // Explicit headers replace Browser's defaults: here the marker is present but the
                // token differs from the one in the session's cookie.
                Assert.Equal(HttpStatusCode.Forbidden, browser.Send(HttpMethod.Post, "Authentication/Login", null,
                    new Dictionary<string, string> { { "X-Obrotro-IsUsingHTTPS", "Yes" }, { "Csrf-Token", "another" } }).StatusCode);
                // An empty header set sends neither the marker nor a token.
                Assert.Equal(HttpStatusCode.Forbidden, browser.Send(HttpMethod.Post, "Authentication/Login", null,
                    new Dictionary<string, string>()).StatusCode);
                // Browser's default headers carry the marker and the cookie's token, so the same
                // call is accepted.
                Assert.Equal(HttpStatusCode.OK, browser.Send(HttpMethod.Post, "Authentication/Login").StatusCode);
            }
        }
    }
}
