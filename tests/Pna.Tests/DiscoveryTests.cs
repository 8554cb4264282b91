/*
 * Starts small web applications on loopback and checks two discovery answers over HTTP. Each test
 * builds a Site from web parts and build outputs, sends one GET through its server, and disposes
 * the site when its using block ends, so the temporary folders and the server go away. The second
 * test also rewrites the laid-out Web.config before the server starts, so the response can be
 * compared with values the test chose itself.
 */
using System.Net;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// Gateway discovery (046 in its AGServices web application) and the store's discovery document
    /// (the service record feature, 174, added to a web application).
    /// </summary>
    public class DiscoveryTests
    {
        [Fact]
        public void GatewayDiscoveryAnswersWithTheHostBaseUrl()
        {
            using (var site = new Site(new[] { "046" }, new[] { "196", "046" }))
            {
                var response = site.Server.Get("/discover");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // The body must be the bare base URL text, compared whole, so a trailing newline
                // or any extra markup fails the test.
                Assert.Equal(site.Server.BaseUrl, response.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void DiscoveryDocumentNamesTheStoreItsEndpointsAndItsServiceRecord()
        {
            string record = "&lt;Service xmlns=&quot;http://www.obrotro.com/ServiceRecord&quot; type=&quot;Store&quot;&gt;&lt;SRID&gt;42&lt;/SRID&gt;&lt;Name&gt;Store&lt;/Name&gt;&lt;/Service&gt;";
            using (var site = new Site(new[] { "196" }, new[] { "196", "174" }, new[] { "174" },
                (config, url) => config.Replace("<discovery serviceRecord=\"\" storeendpoint=\"\" authendpoint=\"\" />",
                    "<discovery serviceRecord=\"" + record + "\" storeendpoint=\"http://127.0.0.1:1/Store/endpoints/v1\" authendpoint=\"http://127.0.0.1:1/Auth/endpoints/v1\" />")))
            {
                var response = site.Server.Get("/discovery", "application/vnd.obrotro.discovery+xml");
                string document = response.Content.ReadAsStringAsync().Result;

                Assert.Equal("application/vnd.obrotro.discovery+xml", response.Content.Headers.ContentType.MediaType);
                Assert.Contains("<End-point>http://127.0.0.1:1/Store/endpoints/v1</End-point>", document);
                Assert.Contains("<AuthEnd-point>http://127.0.0.1:1/Auth/endpoints/v1</AuthEnd-point>", document);
                // The record must come back unescaped as an element and, as this expected string
                // reads, without its namespace attribute.
                Assert.Contains("<Service type=\"Store\"><SRID>42</SRID><Name>Store</Name></Service>", document);
            }
        }
    }
}
