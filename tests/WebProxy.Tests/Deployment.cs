using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AuthProtocols.Tests;
using FarmXmlService;
using Obrotro.DeliveryServices.Xml.Modifier;
using Security.Tests;
using WebApplication.Tests;

namespace WebProxy.Tests
{
    /// <summary>
    /// What the proxy passes the browser's calls to, on loopback: the authentication service with
    /// its protocols (AuthProtocols.Tests' fixture: users CORP\alice:Secret1, the credential
    /// wallet), the stand-in farm with that user, the store (104's web folder) with the discovery
    /// feature (174) merged in as the framework merges it, reading its users' tokens from the
    /// authentication service and their passwords from the wallet, and the proxy, which finds them
    /// all through the store's discovery document.
    /// </summary>
    public sealed class Deployment : IDisposable
    {
        public Deployment()
        {
            try
            {
                Auth = new AuthenticationService();

                string farmData = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N") + ".xml");
                File.WriteAllText(farmData, File.ReadAllText(Path.Combine(WebServer.RepositoryRoot, "stubs", "FarmXmlService", "farm.xml"))
                    .Replace("<User name=\"alice\" domain=\"EXAMPLE\" password=\"alice-secret\" />", "<User name=\"alice\" domain=\"CORP\" password=\"Secret1\" />"));
                Farm = new FarmServer(Site.FreePort(), FarmData.Load(farmData));
                File.Delete(farmData);

                int storePort = Site.FreePort();
                string store = "http://127.0.0.1:" + storePort;
                string auth = Auth.Server.BaseUrl;
                Store = new Site("104", storePort, new Dictionary<string, string>
                    {
                        { "FARM1", "127.0.0.1:" + Farm.Port },
                        { "THUMBPRINT", MachineCertificate.Thumbprint },
                        { "LOGOFFTICKETKEY", Guid.NewGuid().ToString("N") },
                        { "<subscriptionsStoreClient enabled=\"true\">", "<subscriptionsStoreClient enabled=\"false\">" },
                        { "https://localhost:8443/Obrotro/Authentication", auth + "/tokens" },
                        { "https://localhost:8443/", store + "/" }
                    },
                    config => AddDiscoveryAndWallet(config, store, auth, Auth.Wallet.Port));

                Proxy = new ProxyServer(store + "/discovery", "Explicit");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public AuthenticationService Auth { get; private set; }

        internal FarmServer Farm { get; private set; }

        internal Site Store { get; private set; }

        internal ProxyServer Proxy { get; private set; }

        public void Dispose()
        {
            Proxy?.Dispose();
            Store?.Dispose();
            Farm?.Dispose();
            Auth?.Dispose();
        }

        /// <summary>
        /// The discovery feature (its web.merge.config) with the store's and the authentication
        /// service's endpoints documents, the route of the store's endpoints document, and the
        /// credential wallet the store reads the users' passwords from.
        /// </summary>
        private static void AddDiscoveryAndWallet(string config, string store, string auth, int walletPort)
        {
            XmlModifier.Process(config, Path.Combine(Directory.GetDirectories(WebServer.RepositoryRoot, "174_*").Single(), "feature", "admin", "web.merge.config"));

            var document = XDocument.Load(config);
            var discovery = document.Descendants("discovery").Single();
            discovery.SetAttributeValue("storeendpoint", store + "/endpoints/v1");
            discovery.SetAttributeValue("authendpoint", auth + "/endpoints/v1");
            document.Descendants("routing").Single().Element("routeTable").Element("routes").Add(XElement.Parse(
                "<add name='endpoints' url='endpoints/v1' endpointId='Endpoints' capabilities='endpoints'><defaults>" +
                "<add name='controller' value='Endpoints' /><add name='action' value='Endpoints' /></defaults></add>"));

            document.Descendants("sectionGroup").Single(g => (string)g.Attribute("name") == "obrotro.deliveryservices").Add(XElement.Parse(
                "<section name='credentialWalletClient' type='Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration.CredentialWalletClientSection, Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration' />"));
            document.Root.Element("obrotro.deliveryservices").Add(XElement.Parse(
                "<credentialWalletClient><clientEndpoint uri='net.tcp://127.0.0.1:" + walletPort + "/Obrotro/CredentialWallet' authenticationMode='windows' portSharingEnabled='false' /></credentialWalletClient>"));
            document.Save(config);
        }
    }
}
