/*
 * Drives the authentication service over HTTP, with one instance shared by the class through the
 * xUnit class fixture. Each test posts a request token to one protocol's endpoint and checks
 * either the token returned or the status and headers of the refusal. Private helpers build the
 * requests that the fixture's own Post does not cover: the choices query with an optional gateway
 * header, the gateway's credential header, token validation, and a forms round trip that parses
 * the XML reply.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Messages;
using Xunit;
using Service = AuthProtocols.Tests.AuthenticationService;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The protocols inside the authentication service, each from the first request of its client
    /// to the token or the refusal.
    /// </summary>
    public class ProtocolTests : IClassFixture<AuthenticationService>
    {
        /// <summary>
        /// xUnit creates one fixture for the whole class and hands it to every test, so any state
        /// it holds carries from one test to the next.
        /// </summary>
        private readonly AuthenticationService service;

        public ProtocolTests(AuthenticationService service)
        {
            this.service = service;
        }

        [Fact]
        public void ExplicitFormsAsksAgainForAWrongPasswordAndIssuesATokenForTheRightOne()
        {
            // The first post of a request token returns a forms page, and its Password: text shows
            // that the explicit form was served.
            var form = Post("/ExplicitAuth/Login", service.RequestToken());
            Assert.Contains(form.Descendants(Service.Forms + "Text"), text => text.Value == "Password:");
            // A wrong password posted to the page's post-back address is answered with result
            // more-info and an error label. The form is asked again instead of the request being
            // refused.
            var again = Post(service.PostBack(form), Service.Fields("alice", "wrong"));
            Assert.Equal("more-info", again.Root.Element(Service.Forms + "Result").Value);
            Assert.Contains(again.Descendants(Service.Forms + "Label"), label => (string)label.Element(Service.Forms + "Type") == "error");

            // The right password goes through the fixture's SignIn, which the test expects to give
            // a non-empty result.
            Assert.NotEmpty(service.SignIn());
        }

        /// <summary>
        /// The service's token for the store validates at validate/store (and, with no id, at
        /// validate) until it is altered.
        /// </summary>
        [Fact]
        public void ATokenForTheStoreValidatesUntilAltered()
        {
            // TokenFor asks for a token for the Store address with the id store. Both validate
            // paths accept it, and the store path returns an identity that holds the user's name.
            string token = service.TokenFor(service.ServiceUrl + "Store", "store");
            Assert.Contains(@"EXAMPLE\alice", Validate("/validate/store", token).Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.OK, Validate("/validate", token).StatusCode);

            // The token is base64 of compressed XML. It is decoded, decompressed and loaded, then
            // changed and packed back the same way, so only the XML differs.
            var document = new XmlDocument();
            document.LoadXml(StringCompressor.Decompress(Convert.FromBase64String(token)));
            var conditions = (XmlElement)document.GetElementsByTagName("Conditions", "urn:oasis:names:tc:SAML:1.0:assertion")[0];
            // Only the NotOnOrAfter value moves, to 30 days ahead. The refusal names the
            // signature, not the time, as its reason.
            conditions.SetAttribute("NotOnOrAfter", DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
            var refused = Validate("/validate/store", Convert.ToBase64String(StringCompressor.Compress(document.OuterXml)));
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            Assert.Contains("reason=\"tokenSignatureNotVerified\"", refused.Headers.WwwAuthenticate.ToString());
        }

        [Fact]
        public void MireTorReissuesTheTokenItIsGivenAndRefusesARequestWithout()
        {
            // The earlier sign-in result goes to Post as its fourth argument, and the endpoint
            // answers with a fresh token. The same post without that argument is expected to get
            // 401.
            var response = service.Post("/MireTor/Authenticate", service.RequestToken(), Service.TokenResponse, service.SignIn());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.NotEmpty(RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token);

            Assert.Equal(HttpStatusCode.Unauthorized, service.Post("/MireTor/Authenticate", service.RequestToken(), Service.TokenResponse).StatusCode);
        }

        [Fact]
        public void IntegratedWindowsRefusesARequestWithNoWindowsLogon()
        {
            // The test client sends no Windows logon, and the endpoint is expected to answer 403.
            Assert.Equal(HttpStatusCode.Forbidden, service.Post("/IntegratedWindows/Authenticate", service.RequestToken(), Service.TokenResponse).StatusCode);
        }

        [Fact]
        public void CertificateRefusesARequestWithNoClientCertificate()
        {
            var response = service.Post("/Certificate/Authenticate", service.RequestToken(), Service.TokenResponse);

            Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
            // The refusal gives its reason in a header. Single also checks that the header holds
            // exactly one value.
            Assert.Equal("No-Client-Certificate-Present", response.Headers.GetValues("X-Obrotro-Error-Reason").Single());
        }

        /// <summary>
        /// GallaVik is offered only to a request through the trusted gateway, which it signs in
        /// when the gateway confirms the session.
        /// </summary>
        [Fact]
        public void GallaVikConfirmsTheGatewaySessionAndIssuesATokenButRefusesAnUnknownSession()
        {
            // Without the via header the GallaVik choice is absent from the choices; with the
            // gateway's host name it appears.
            Assert.DoesNotContain("GallaVik", Choices(null));
            Assert.Contains("GallaVik", Choices("gw1.example"));

            // The fixture's GatewaySession is the session the gateway is expected to confirm. With
            // the same credentials, the unknown id S-9999 gets 403.
            var response = Gateway("alice", "alice-secret", AuthenticationService.GatewaySession);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.NotEmpty(RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token);

            Assert.Equal(HttpStatusCode.Forbidden, Gateway("alice", "alice-secret", "S-9999").StatusCode);
        }

        /// <summary>
        /// The protocols on offer, to a request that came through the gateway named (or not).
        /// </summary>
        private string Choices(string via)
        {
            // The request token is posted with the choices media type. The via header is added
            // only when via is not null, so null checks the direct path.
            var request = new HttpRequestMessage(HttpMethod.Post, service.Server.BaseUrl + "/protocols/choices") { Content = service.RequestToken() };
            request.Headers.Accept.ParseAdd("application/vnd.obrotro.requesttokenchoices+xml");
            if (via != null)
            {
                request.Headers.Add("X-Obrotro-Via", via);
            }
            // Blocking on Result keeps the test synchronous. The raw body is returned as text for
            // substring checks.
            return service.Client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// A request that came through the trusted gateway gw1.example, with the gateway's
        /// credentials header (quoted base64 values).
        /// </summary>
        private HttpResponseMessage Gateway(string user, string password, string session)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, service.Server.BaseUrl + "/GallaVik/Authenticate") { Content = service.RequestToken() };
            request.Headers.Accept.ParseAdd(Service.TokenResponse);
            request.Headers.Add("X-Obrotro-Via", "gw1.example");
            // Each value becomes UTF-8 bytes, then base64, then gets double quotes around it; for
            // example, EXAMPLE becomes "RVhBTVBMRQ==" with the quotes.
            Func<string, string> value = text => "\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)) + "\"";
            // The header is added without validation so it is sent exactly as built: the scheme
            // name, then four key=value pairs joined by semicolons.
            request.Headers.TryAddWithoutValidation("Authorization", "GallaVik username=" + value(user) + ";password=" + value(password) + ";domain=" + value("EXAMPLE") + ";AGESessionId=" + value(session));
            return service.Client.SendAsync(request).Result;
        }

        private HttpResponseMessage Validate(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, service.Server.BaseUrl + path);
            request.Headers.Accept.ParseAdd("application/vnd.obrotro.claimsidentity+xml");
            // The token follows the ObneZo scheme name unvalidated, and the claims-identity media
            // type asks for the identity in the body.
            request.Headers.TryAddWithoutValidation("Authorization", "ObneZo " + token);
            return service.Client.SendAsync(request).Result;
        }

        private XDocument Post(string path, HttpContent content)
        {
            // Both media types are accepted, so the service may answer with either a token or a
            // form. Any status other than 200 fails the test here, before parsing.
            var response = service.Post(path, content, Service.TokenResponse + ", " + Service.FormsResponse);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return XDocument.Parse(response.Content.ReadAsStringAsync().Result);
        }
    }
}
