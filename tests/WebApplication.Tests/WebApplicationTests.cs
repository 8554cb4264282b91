/*
 * Starts the web application with WebServer and checks endpoint discovery over HTTP. It covers
 * content negotiation on the endpoints route, the returned document, the startup log, and the
 * answers for other routes and Accept values.
 */
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Mvc.Contract;
using Xunit;

namespace WebApplication.Tests
{
    public class WebApplicationTests
    {
        [Fact]
        public void WebApplicationRunsItsModulesMapsItsRoutesAndAnswers()
        {
            using (var server = new WebServer())
            {
                var response = server.Get("/endpoints/v1", MimeTypes.EndPointsContentType);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal(MimeTypes.EndPointsContentType, response.Content.Headers.ContentType.MediaType);
                var document = (EndpointsDto)new XmlSerializer(typeof(EndpointsDto)).Deserialize(response.Content.ReadAsStreamAsync().Result);
                var endpoint = Assert.Single(document.Endpoints);
                Assert.Equal("Endpoints", endpoint.Id);
                // The URL is built from hostBaseUrl, which WebServer rewrites to this server's
                // address before starting it.
                Assert.Equal(server.BaseUrl + "/endpoints/v1", endpoint.Url);
                Assert.Contains("Web Application has started", File.ReadAllText(Path.Combine(server.Site, "App_Data", "WebApplication.log")));

                // The endpoints route serves only its own type, so text/plain gets 406, while an
                // unknown path gets 404.
                Assert.Equal(HttpStatusCode.NotAcceptable, server.Get("/endpoints/v1", "text/plain").StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, server.Get("/no/such/route").StatusCode);
                Assert.Equal(HttpStatusCode.OK, server.Get("/").StatusCode);
            }
        }

        [Fact]
        public void AnAcceptEntryWithAQualityValueStillNegotiates()
        {
            using (var server = new WebServer())
            {
                // text/html is listed first and the endpoints type carries quality 0.9, yet
                // negotiation must still choose the endpoints type.
                var response = server.Get("/endpoints/v1", "text/html, " + MimeTypes.EndPointsContentType + ";q=0.9, */*;q=0.8");

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal(MimeTypes.EndPointsContentType, response.Content.Headers.ContentType.MediaType);
            }
        }
    }
}
