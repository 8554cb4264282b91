/*
 * Signs the test user in through the proxy, reconnects a listed session by downloading its ICA
 * file, and fetches a listed resource's icon. Both tests use the shared deployment and the SignIn
 * helper of this partial class.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Xunit;

namespace WebProxy.Tests
{
    /// <summary>
    /// Reconnecting alice's sessions (the stand-in farm's data, for each of the store's two farms:
    /// Notepad left disconnected on SRV-13, Calculator running on SRV-12) and the icons of her
    /// resources, through the proxy.
    /// </summary>
    public partial class EndToEndTests
    {
        [Fact]
        public void AListedSessionIsReconnectedThroughItsIcaFile()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                SignIn(browser, "alice-secret");

                // Session ids are pulled from the JSON response with a regex rather than parsed.
                var sessions = Regex.Matches(browser.Post("Sessions/ListAvailable"), "\"SessionId\":\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value);
                // Each of the two farms reports the same two sessions, so four raw ids come back,
                // each prefixed with its farm name. The listed ids are sanitised, and GetRawId
                // turns them back before the comparison.
                Assert.Equal(new[] { "Farm1.SRV-12.7", "Farm1.SRV-13.3", "Farm2.SRV-12.7", "Farm2.SRV-13.3" }, sessions.Select(IdSanitiser.GetRawId).OrderBy(id => id));

                var ica = browser.Send(HttpMethod.Get, "Sessions/Launch?id=" + IdSanitiser.GetSanitisedId("Farm1.SRV-13.3"));
                Assert.Equal("application/x-ica", ica.Content.Headers.ContentType.MediaType);
                Assert.Contains("Address=192.0.2.13:1494", ica.Content.ReadAsStringAsync().Result);

                // A session number the farm does not report makes the launch fail with 500.
                Assert.Equal(HttpStatusCode.InternalServerError, browser.Send(HttpMethod.Get, "Sessions/Launch?id=" + IdSanitiser.GetSanitisedId("Farm1.SRV-13.4")).StatusCode);
            }
        }

        [Fact]
        public void AListedResourcesIconComesThroughTheProxy()
        {
            using (var browser = deployment.Proxy.OpenBrowser())
            {
                SignIn(browser, "alice-secret");
                // Only the first iconurl is used. JSON may escape '/' as '\/', so that escaping is
                // undone before the URL is requested.
                string iconUrl = Regex.Match(browser.Post("Resources/List"), "\"iconurl\":\"([^\"]*)\"").Groups[1].Value.Replace("\\/", "/");

                var icon = browser.Send(HttpMethod.Get, iconUrl);

                Assert.Equal(HttpStatusCode.OK, icon.StatusCode);
                Assert.Equal("image/png", icon.Content.Headers.ContentType.MediaType);
                // The body starts with the PNG signature.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, icon.Content.ReadAsByteArrayAsync().Result.Take(4));
            }
        }
    }
}
