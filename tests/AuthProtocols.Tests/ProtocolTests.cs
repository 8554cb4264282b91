using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Security.Messages;
using Xunit;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The protocols inside the authentication service, each from the first request of its client
    /// to the token or the refusal.
    /// </summary>
    public class ProtocolTests : IClassFixture<AuthenticationService>
    {
        private const string FormsResponse = "application/vnd.obrotro.authenticateresponse-1+xml";
        private const string TokenResponse = "application/vnd.obrotro.requesttokenresponse+xml";
        private static readonly XNamespace Forms = "http://obrotro.com/authentication/response/1";

        private readonly AuthenticationService service;

        public ProtocolTests(AuthenticationService service)
        {
            this.service = service;
        }

        [Fact]
        public void ExplicitFormsAsksAgainForAWrongPasswordAndIssuesATokenForTheRightOne()
        {
            var form = Post("/ExplicitAuth/Login", service.RequestToken());
            var again = Post(PostBack(form), Fields("alice", "wrong"));
            Assert.Equal("more-info", again.Root.Element(Forms + "Result").Value);
            Assert.Contains(again.Descendants(Forms + "Label"), label => (string)label.Element(Forms + "Type") == "error");

            Assert.NotEmpty(SignIn());
        }

        [Fact]
        public void MireTorReissuesTheTokenItIsGivenAndRefusesARequestWithout()
        {
            var response = service.Post("/MireTor/Authenticate", service.RequestToken(), TokenResponse, SignIn());
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.NotEmpty(RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token);

            Assert.Equal(HttpStatusCode.Unauthorized, service.Post("/MireTor/Authenticate", service.RequestToken(), TokenResponse).StatusCode);
        }

        [Fact]
        public void IntegratedWindowsRefusesARequestWithNoWindowsLogon()
        {
            Assert.Equal(HttpStatusCode.Forbidden, service.Post("/IntegratedWindows/Authenticate", service.RequestToken(), TokenResponse).StatusCode);
        }

        [Fact]
        public void GallaVikConfirmsTheGatewaySessionAndIssuesATokenButRefusesAnUnknownSession()
        {
            var response = Gateway("alice", "Secret1", AuthenticationService.GatewaySession);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.NotEmpty(RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token);

            Assert.Equal(HttpStatusCode.Forbidden, Gateway("alice", "Secret1", "S-9999").StatusCode);
        }

        /// <summary>
        /// A request that came through the trusted gateway gw1.example, with the gateway's
        /// credentials header (quoted base64 values).
        /// </summary>
        private HttpResponseMessage Gateway(string user, string password, string session)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, service.Server.BaseUrl + "/GallaVik/Authenticate") { Content = service.RequestToken() };
            request.Headers.Accept.ParseAdd(TokenResponse);
            request.Headers.Add("X-Obrotro-Via", "gw1.example");
            System.Func<string, string> value = text => "\"" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text)) + "\"";
            request.Headers.TryAddWithoutValidation("Authorization", "GallaVik username=" + value(user) + ";password=" + value(password) + ";domain=" + value("CORP") + ";AGESessionId=" + value(session));
            return service.Client.SendAsync(request).Result;
        }

        /// <summary>
        /// The explicit forms protocol to its token: the form, then the credentials posted back.
        /// </summary>
        private string SignIn()
        {
            var form = Post("/ExplicitAuth/Login", service.RequestToken());
            var response = service.Post(PostBack(form), Fields("alice", "Secret1"), TokenResponse + ", " + FormsResponse);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token;
        }

        private XDocument Post(string path, HttpContent content)
        {
            var response = service.Post(path, content, TokenResponse + ", " + FormsResponse);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return XDocument.Parse(response.Content.ReadAsStringAsync().Result);
        }

        private string PostBack(XDocument form)
        {
            var postBack = form.Root.Element(Forms + "AuthenticationRequirements").Element(Forms + "PostBack").Value;
            return new System.Uri(new System.Uri(service.ServiceUrl), postBack).ToString();
        }

        private static HttpContent Fields(string user, string password)
        {
            return new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "StateContext", string.Empty },
                { "username", user },
                { "domain", "CORP" },
                { "password", password },
                { "saveCredentials", "false" },
                { "loginBtn", "Log On" }
            });
        }
    }
}
