using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Linq;
using GatewayCallbackService;
using Obrotro.DeliveryServices.Security.Messages;
using Security.Tests;
using WebApplication.Tests;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// The authentication service as 069's web folder serves it, with the protocols plugged in: the
    /// protocols' views (the web folders of 060, 062 and 063) in the site, and in its Web.config
    /// their routes, their protocol choices and the settings and startup module they read.
    /// </summary>
    public sealed class AuthenticationService : IDisposable
    {
        public const string GatewaySession = "S-0001";

        private const string Users = "CORP\\alice:Secret1\n";

        private static readonly string SessionsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gateway-sessions.txt");

        public AuthenticationService()
        {
            MachineCertificate.Install();
            try
            {
                Wallet = new DelegatedServer("098", "CredentialWallet.log", "Obrotro.DeliveryServices.CredentialWallet.ServiceHost.exe");
                File.WriteAllText(SessionsFile, GatewaySession + ":alice:CORP:Farm1\n");
                Gateway = new CallbackServer(WebServer.FreePort(), SessionsFile);
                Server = new WebServer(Path.Combine(Part("069"), "web"), AppDomain.CurrentDomain.BaseDirectory, 0,
                    server => PlugInProtocols(server.Site, server.BaseUrl, Wallet.Port, Gateway.Url));
                File.WriteAllText(Path.Combine(Server.Site, "App_Data", "users.txt"), Users);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        internal WebServer Server { get; private set; }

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

        public HttpContent RequestToken()
        {
            var stream = new MemoryStream();
            new RequestToken { ServiceId = "authsvc", ServiceUrl = ServiceUrl, RequestedLifetime = "00:10:00", RequestTokenTemplate = string.Empty }.Write(stream);
            var content = new ByteArrayContent(stream.ToArray());
            content.Headers.ContentType = new MediaTypeHeaderValue(Obrotro.DeliveryServices.Security.Messages.RequestToken.ContentType);
            return content;
        }

        public void Dispose()
        {
            Client.Dispose();
            Server?.Dispose();
            Wallet?.Dispose();
            Gateway?.Dispose();
            MachineCertificate.Remove();
        }

        private static string Part(string number)
        {
            return Directory.GetDirectories(WebServer.RepositoryRoot, number + "_*").Single();
        }

        /// <summary>
        /// Copies the protocols' views into the site and adds the protocols to its Web.config.
        /// </summary>
        private static void PlugInProtocols(string site, string baseUrl, int walletPort, string gatewayCallback)
        {
            foreach (var part in new[] { "063", "060", "062" })
            {
                Copy(Path.Combine(Part(part), "web"), site);
            }

            // The service's own address, where the shipped configuration has the README's port.
            var file = Path.Combine(site, "Web.config");
            File.WriteAllText(file, File.ReadAllText(file).Replace("http://127.0.0.1:8080", baseUrl));
            var document = XDocument.Load(file);
            var routes = document.Descendants("routing").Single().Element("routeTable").Element("routes");
            routes.Add(
                Route("explicitFormsLogin", "ExplicitAuth/Login", "ExplicitForms", "Authenticate"),
                Route("explicitForms", "ExplicitAuth/{action}", "ExplicitForms", null),
                Route("mireTor", "MireTor/{action}", "MireTorAuthentication", "Authenticate"),
                Route("integratedWindows", "IntegratedWindows/{action}", "IntegratedWindows", "Authenticate"),
                Route("gallaVik", "GallaVik/{action}", "GallaVik", "Authenticate"));
            var protocols = document.Descendants("protocolChoices").Single().Element("protocols");
            protocols.Add(
                new XElement("add", new XAttribute("name", "MireTor"), new XAttribute("enabled", "true"), new XAttribute("relativeUrl", "MireTor/Authenticate")),
                new XElement("add", new XAttribute("name", "IntegratedWindows"), new XAttribute("enabled", "true"), new XAttribute("relativeUrl", "IntegratedWindows/Authenticate")),
                new XElement("add", new XAttribute("name", "GallaVik"), new XAttribute("enabled", "true"), new XAttribute("relativeUrl", "GallaVik/Authenticate")));

            // The gateway protocol: its startup module and the gateway it trusts, with its callback web service.
            document.Root.Element("container").Element("components").Add(XElement.Parse(
                "<component id='gallaVikModule' service='Obrotro.DeliveryServices.Mvc.IStartupModule, Obrotro.DeliveryServices.Mvc' " +
                "type='Obrotro.DeliveryServices.Authentication.GallaVik.DefaultStartupModule.StartupModule, Obrotro.DeliveryServices.Authentication.GallaVik.DefaultStartupModule' />"));
            Section(document, "gallaVik", "Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.GallaVikSection, Obrotro.DeliveryServices.Authentication.GallaVik");
            document.Root.Element("obrotro.deliveryservices").Add(XElement.Parse(
                "<gallaVik><clusters><add name='Gateway1'><members><add name='gw1.example' /></members>" +
                "<webServices><add uri='" + gatewayCallback + "' /></webServices></add></clusters></gallaVik>"));
            // The forms controllers' localiser (LocaliserConsumer); with no resource sets a text is its key.
            Section(document, "localisation", "Obrotro.DeliveryServices.Localisation.LocalisationConfigSection, Obrotro.DeliveryServices.Localisation");
            document.Root.Element("obrotro.deliveryservices").Add(new XElement("localisation", new XElement("resourceSets")));

            // The password claim of the forms protocol's token keeps the password in the credential wallet.
            Section(document, "credentialWalletClient", "Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.CredentialWalletClientSection, Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration");
            document.Root.Element("obrotro.deliveryservices").Add(new XElement("credentialWalletClient",
                new XElement("clientEndpoint", new XAttribute("uri", "net.tcp://127.0.0.1:" + walletPort + "/Obrotro/CredentialWallet"), new XAttribute("authenticationMode", "windows"), new XAttribute("portSharingEnabled", "false"))));
            document.Save(file);
        }

        private static void Section(XDocument document, string name, string type)
        {
            document.Descendants("sectionGroup").Single(g => (string)g.Attribute("name") == "obrotro.deliveryservices").Add(
                new XElement("section", new XAttribute("name", name), new XAttribute("type", type)));
        }

        private static XElement Route(string name, string url, string controller, string action)
        {
            var defaults = new XElement("defaults", new XElement("add", new XAttribute("name", "controller"), new XAttribute("value", controller)));
            if (action != null)
            {
                defaults.Add(new XElement("add", new XAttribute("name", "action"), new XAttribute("value", action)));
            }

            return new XElement("add", new XAttribute("name", name), new XAttribute("url", url), defaults);
        }

        private static void Copy(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }
}
