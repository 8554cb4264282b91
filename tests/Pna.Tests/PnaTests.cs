/*
 * Runs a PNAgent client flow against one store site and a local farm server, both started once for
 * the whole test class through the Store fixture. The first test reads the config document, takes
 * the enumerate and launch URLs from it, posts an enumeration with alice's credentials, then posts
 * a launch request for one application found there and checks the ICA file that comes back. The
 * second test sends a wrong password and checks the error header. The helpers build the XML bodies
 * and post them as text/xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using FarmXmlService;
using Security.Tests;
using WebApplication.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// A PNAgent client against the store (104's web folder) with the PNAgent protocol (146) added,
    /// in front of the stand-in farm: the config document, then enumeration and launch with the
    /// user's credentials in each request, checked against the domain stand-in.
    /// </summary>
    public class PnaTests : IClassFixture<PnaTests.Store>
    {
        private readonly Store store;

        public PnaTests(Store store)
        {
            this.store = store;
        }

        /// <summary>
        /// xUnit creates one instance for all tests in PnaTests and disposes it after the last one,
        /// so the certificate, farm and site are set up once and shared.
        /// </summary>
        public sealed class Store : IDisposable
        {
            public Store()
            {
                MachineCertificate.Install();
                try
                {
                    // The farm is created before the site because the site's configure callback
                    // reads Farm.Port while the site is being laid out.
                    Farm = new FarmServer(WebServer.FreePort(), FarmData.Load(Path.Combine(WebServer.RepositoryRoot, "stubs", "FarmXmlService", "farm.xml")));
                    Site = new Site(new[] { "104" }, new[] { "196", "104", "174", "146", "stubs/WindowsDomain" }, new[] { "146" },
                        (config, url) => Site.Store(config, url, Farm.Port),
                        new Dictionary<string, string> { { "App_Data/users.txt", "EXAMPLE\\alice:alice-secret\nEXAMPLE\\bob:bob-secret\n" } });
                }
                catch
                {
                    // If a step throws, Dispose tears down whatever was already built; Site and
                    // Farm may still be null, which is why Dispose uses null-conditional calls.
                    Dispose();
                    throw;
                }
            }

            internal FarmServer Farm { get; private set; }

            internal Site Site { get; private set; }

            public void Dispose()
            {
                // The site is disposed first, then the farm it points at, and the certificate
                // last.
                Site?.Dispose();
                Farm?.Dispose();
                MachineCertificate.Remove();
            }
        }

        [Fact]
        public void ClientGetsItsConfigEnumeratesAndLaunches()
        {
            string config = store.Site.Server.Get("/PNAgent/config.xml").Content.ReadAsStringAsync().Result;
            // Each URL is the text between the first matching pair of tags. Groups[1] is empty
            // when a tag is missing, and the Assert.Equal below catches that for Enumerate.
            string enumerate = Regex.Match(config, "<Enumerate>(.*)</Enumerate>").Groups[1].Value;
            string launch = Regex.Match(config, "<Launch>(.*)</Launch>").Groups[1].Value;
            Assert.Contains("<LogonMethod>prompt</LogonMethod>", config);
            Assert.Equal(store.Site.Server.BaseUrl + "/PNAgent/Enumerate", enumerate);

            string appData = Post(enumerate, Enumeration("alice-secret"));
            // Names are HTML-decoded because the response may carry the apostrophe in "Alice's
            // Desktop" as an entity. Sorting makes the comparison independent of the order the
            // server uses.
            var names = Regex.Matches(appData, "<FName>([^<]*)</FName>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).OrderBy(n => n);
            Assert.Equal(new[] { "Alice's Desktop", "Calculator", "Notepad" }, names);

            // The launch request needs the resource id, which is the InName that directly precedes
            // Notepad's FName with only whitespace between them.
            string notepad = Regex.Match(appData, "<InName>([^<]*)</InName>\\s*<FName>Notepad</FName>").Groups[1].Value;
            var ica = Send(launch, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><PNAgentProtocol version=\"1.0\"><PNAgentResourceRequest><Resource>" + notepad
                + "</Resource>" + Credentials("alice-secret") + "<ClientName>device1</ClientName><ClientType>ica30</ClientType></PNAgentResourceRequest></PNAgentProtocol>");
            string icaFile = ica.Content.ReadAsStringAsync().Result;
            // The ICA text is the failure message, so a wrong content type shows what the server
            // sent instead.
            Assert.True(ica.Content.Headers.ContentType.MediaType == "application/x-ica", icaFile);
            Assert.Contains("Address=192.0.2.11:1494", icaFile);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithBadCredentials()
        {
            var response = Send(store.Site.Server.BaseUrl + "/PNAgent/Enumerate", Enumeration("guess"));

            Assert.Equal("CharlotteErrorBadCredentials", response.Headers.GetValues("DPErrorId").Single());
        }

        private static string Enumeration(string password)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><NFuseProtocol version=\"5.5\"><RequestAppData><Scope traverse=\"subtree\" /><DesiredDetails>defaults</DesiredDetails>"
                + "<ServerType>all</ServerType><ClientType>ica30</ClientType>" + Credentials(password) + "<ClientName>device1</ClientName></RequestAppData></NFuseProtocol>";
        }

        private static string Credentials(string password)
        {
            return "<Credentials><UserName>alice</UserName><Password encoding=\"cleartext\">" + password + "</Password><Domain type=\"NT\">EXAMPLE</Domain></Credentials>";
        }

        private string Post(string url, string body)
        {
            return Send(url, body).Content.ReadAsStringAsync().Result;
        }

        private HttpResponseMessage Send(string url, string body)
        {
            using (var client = new HttpClient())
            {
                // By default PostAsync reads the whole response body into memory before it
                // completes, so the returned response can still be read after the client is
                // disposed.
                return client.PostAsync(url, new StringContent(body, Encoding.UTF8, "text/xml")).Result;
            }
        }
    }
}
