using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Linq;
using GatewayCallbackService;
using Obrotro.DeliveryServices.Security.Messages;
using Pna.Tests;
using Security.Tests;
using WebApplication.Tests;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The authentication service laid out as the README's web table says (069's web folder with
    /// the protocols' views and texts, the parts' bin folders), with the users of the farm
    /// stand-in, the credential wallet (098) and the gateway's callback web service at the
    /// addresses set in its Web.config.
    /// </summary>
    public sealed class AuthenticationService : IDisposable
    {
        public const string GatewaySession = "S-0001";

        public const string FormsResponse = "application/vnd.obrotro.authenticateresponse-1+xml";
        public const string TokenResponse = "application/vnd.obrotro.requesttokenresponse+xml";
        public static readonly XNamespace Forms = "http://obrotro.com/authentication/response/1";

        /// <summary>
        /// The README's row: the web folders, then the bin folders.
        /// </summary>
        public static readonly string[] Web = { "060", "062", "063", "069" };
        public static readonly string[] Bins = { "196", "058", "070", "047", "050", "053", "062", "066", "stubs/WindowsDomain" };

        private static readonly string SessionsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gateway-sessions.txt");

        public AuthenticationService()
        {
            MachineCertificate.Install();
            try
            {
                Wallet = new DelegatedServer("098", "CredentialWallet.log", "Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe");
                File.WriteAllText(SessionsFile, GatewaySession + ":alice:EXAMPLE:Farm1\n");
                Gateway = new CallbackServer(WebServer.FreePort(), SessionsFile);
                Site = new Site(Web, Bins, null, (config, url) => config.Replace("http://127.0.0.1:8080", url).Replace("THUMBPRINT", MachineCertificate.Thumbprint)
                        .Replace("127.0.0.1:9006", "127.0.0.1:" + Wallet.Port).Replace("http://127.0.0.1:8092/AuthenticationService", Gateway.Url),
                    new Dictionary<string, string> { { "App_Data/users.txt", "EXAMPLE\\alice:alice-secret\n" } });
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        internal Site Site { get; private set; }

        internal WebServer Server
        {
            get { return Site.Server; }
        }

        internal DelegatedServer Wallet { get; private set; }

        /// <summary>
        /// The gateway's callback web service (stubs/GatewayCallbackService) with one session of alice.
        /// </summary>
        internal CallbackServer Gateway { get; private set; }

        public HttpClient Client { get; } = new HttpClient(new HttpClientHandler { UseCookies = true, CookieContainer = new CookieContainer() });

        public string ServiceUrl
        {
            get { return Server.BaseUrl + "/"; }
        }

        public HttpResponseMessage Post(string path, HttpContent content, string accept, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path.StartsWith("http", StringComparison.Ordinal) ? path : Server.BaseUrl + path) { Content = content };
            request.Headers.Accept.ParseAdd(accept);
            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", "ObneZo " + token);
            }

            return Client.SendAsync(request).Result;
        }

        public HttpContent RequestToken(string serviceId = "authsvc", string serviceUrl = null)
        {
            var stream = new MemoryStream();
            new RequestToken { ServiceId = serviceId, ServiceUrl = serviceUrl ?? ServiceUrl, RequestedLifetime = "00:10:00", RequestTokenTemplate = string.Empty }.Write(stream);
            var content = new ByteArrayContent(stream.ToArray());
            content.Headers.ContentType = new MediaTypeHeaderValue(Obrotro.DeliveryServices.Security.Messages.RequestToken.ContentType);
            return content;
        }

        /// <summary>
        /// The explicit forms protocol to the user's primary token: the form, then the credentials
        /// posted back.
        /// </summary>
        public string SignIn(string user = "alice", string password = "alice-secret")
        {
            var form = XDocument.Parse(Post("/ExplicitAuth/Login", RequestToken(), TokenResponse + ", " + FormsResponse).Content.ReadAsStringAsync().Result);
            var response = Post(PostBack(form), Fields(user, password), TokenResponse + ", " + FormsResponse);
            return RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token;
        }

        /// <summary>
        /// A token from the token service for the site at serviceUrl, as its clients ask for one
        /// with the user's primary token.
        /// </summary>
        public string TokenFor(string serviceUrl, string serviceId = "authsvc")
        {
            var response = Post("/tokens", RequestToken(serviceId, serviceUrl), TokenResponse, SignIn());
            return RequestTokenResponseFactory<RequestTokenResponse>.Read(response.Content.ReadAsStreamAsync().Result).Token;
        }

        public string PostBack(XDocument form)
        {
            var postBack = form.Root.Element(Forms + "AuthenticationRequirements").Element(Forms + "PostBack").Value;
            return new Uri(new Uri(ServiceUrl), postBack).ToString();
        }

        public static HttpContent Fields(string user, string password)
        {
            return new FormUrlEncodedContent(Credentials(user, password));
        }

        /// <summary>
        /// The explicit forms' fields, as the forms protocol and the desktop appliance's logon take them.
        /// </summary>
        public static Dictionary<string, string> Credentials(string user, string password)
        {
            return new Dictionary<string, string>
            {
                { "StateContext", string.Empty },
                { "username", user },
                { "domain", "EXAMPLE" },
                { "password", password },
                { "saveCredentials", "false" },
                { "loginBtn", "Log On" }
            };
        }

        public void Dispose()
        {
            Client.Dispose();
            Site?.Dispose();
            Wallet?.Dispose();
            Gateway?.Dispose();
            MachineCertificate.Remove();
        }
    }
}
