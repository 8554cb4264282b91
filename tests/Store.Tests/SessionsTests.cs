/*
 * Signs a user in, asks the store's sessions service for the sessions that user can reconnect to,
 * and launches one through the launch URL in the listing. A second test requests a launch path for
 * a session id that the farm does not hold and expects 404.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Xunit;

namespace Store.Tests
{
    /// <summary>
    /// The store's sessions service in front of the stand-in farm (for each of its two farms), where
    /// alice left Notepad disconnected and Calculator running (stubs/FarmXmlService/farm.xml).
    /// </summary>
    public class SessionsTests : StoreTestBase, IClassFixture<StoreWebTests.Store>
    {
        public SessionsTests(StoreWebTests.Store store) : base(store)
        {
        }

        [Fact]
        public void ADisconnectedSessionIsListedAndReconnectedThroughItsIcaFile()
        {
            string alice = SignIn(@"EXAMPLE\alice");
            // With includeActiveSessions false, only disconnected sessions come back, so the
            // running Calculator is left out. Elements are matched by local name because the
            // response is namespaced.
            var sessions = XDocument.Parse(Send(HttpMethod.Post, "/Sessions/ListAvailable", alice, "application/vnd.obrotro.sessionstate+xml", "application/vnd.obrotro.sessionparams+xml",
                "<sessionParams xmlns=\"http://obrotro.com/delivery-services/1-0/sessionparams\"><clientName>device1</clientName><includeActiveSessions>false</includeActiveSessions></sessionParams>")
                .Content.ReadAsStringAsync().Result).Descendants().Where(e => e.Name.LocalName == "session").ToList();
            // There is one Notepad entry per farm, hence two entries.
            Assert.Equal(new[] { "Notepad", "Notepad" }, sessions.Select(s => s.Elements().Single(e => e.Name.LocalName == "initialapp").Value));

            // The url element of the first listed session is the launch path. LaunchIca requests
            // it with the signed-in user's token.
            string launch = LaunchIca(sessions.First().Descendants().Single(e => e.Name.LocalName == "url").Value, alice).Content.ReadAsStringAsync().Result;

            Assert.Contains("status=\"success\"", launch);
            Assert.Contains("Address=192.0.2.13:1494", launch);
        }

        [Fact]
        public void AnUnknownSessionIsNotFound()
        {
            var response = LaunchIca("/Sessions/LaunchIca/" + IdSanitiser.GetSanitisedId("Farm1.SRV-13.4"), SignIn(@"EXAMPLE\alice"));

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
