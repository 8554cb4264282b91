/*
 * Starts the service host as a separate process with an edited copy of its configuration and
 * drives its subscription services through WCF clients. One test stores a subscription, restarts
 * the host on the same folder, then exports the subscription through the management service and
 * imports it into a second store. Another runs two hosts and has the first synchronise from the
 * second. A third builds bindings without any host. Each test instance gets its own temporary
 * folder, and Start waits for the store endpoint's log line before any call is made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsManagement.Client;
using Obrotro.DeliveryServices.SubscriptionsStore.Client;
using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Services.Tests;
using Xunit;

namespace StoreWing.Tests
{
    /// <summary>
    /// The subscription services over WCF, in the service host (169) under mono-service with the
    /// subscriptions store's configuration (179), called as the store and the management commands
    /// call them.
    /// </summary>
    public class SubscriptionServicesTests : IDisposable
    {
        /// <summary>
        /// Every Start waits for this endpoint to open, so a host counts as up only once its store
        /// service is listening.
        /// </summary>
        private const string StorePath = "/Obrotro/SubscriptionsStore/Store";

        /// <summary>
        /// The service reference of the store's web application (site 1, path /Store): the name of its
        /// store service and dictionary.
        /// </summary>
        private const string StoreServiceRef = "1__Store";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "subscription-services-" + Guid.NewGuid().ToString("N"));

        public SubscriptionServicesTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The management commands reach the management service at a fixed net.pipe address, which
        /// Mono's WCF cannot open: their calls go here to the service's net.tcp endpoint.
        /// </summary>
        [Fact]
        public void SubscriptionMadeThroughTheStoreSurvivesARestartAndIsExportedAndImported()
        {
            // The store's subscriptions (and those of a second store) in a folder that outlives the host.
            string configuration = HostConfiguration()
                .Replace("location=\"", "location=\"" + folder + "/")
                .Replace("<subscriptionStores>", "<subscriptionStores><add name=\"Store2\" location=\"" + folder + "/Subscriptions/Store2\" flush=\"00:00:10\"><replication replicate=\"false\"><endpoint uri=\"net.p2p://SubscriptionsStore/Store2\" authenticationMode=\"none\" /></replication></add>")
                .Replace("<serviceControls>", "<serviceControls><serviceControl name=\"Store2\" order=\"4\"><endpoint uri=\"net.tcp://127.0.0.1:9013/Obrotro/SubscriptionsStore/Store2\" authenticationMode=\"windows\" portSharingEnabled=\"false\"><authorization><add name=\"accessSubscriptionStore\" windowsGroupSid=\"S-1-5-32-544\" /></authorization></endpoint></serviceControl>");
            // The edited configuration puts each store's location under the test folder and adds
            // Store2 with a service control on its own net.tcp port. The id is declared here so it
            // outlives the first host.
            string id;
            using (var host = Start(configuration))
            {
                // The first host is disposed at the end of this block. Finding the subscription in
                // the second host therefore shows that it was persisted to the folder.
                id = StoreClient(host.Endpoint(StorePath)).AddSubscription(@"EXAMPLE\alice", "Farm1.Notepad", "subscribed", new SubscriptionProperties()).SubscriptionId;
            }

            using (var host = Start(configuration))
            {
                Assert.Equal(id, StoreClient(host.Endpoint(StorePath)).GetSubscriptions(@"EXAMPLE\alice").Single().SubscriptionId);

                // The management client uses streamed transfer because the key listing comes back
                // as a stream.
                var management = new SubscriptionsManagementClient(Endpoint(host.Endpoint("/Obrotro/SubscriptionsManagement"), TransferMode.Streamed));
                Assert.Equal(1, management.GetSubscriptionsCount("Store"));
                List<string> keys;
                // The keys come one per line. Splitting on both CR and LF, with empty entries
                // dropped, handles either line ending.
                using (var reader = new StreamReader(management.GetAllSubscriptionsKeys("Store")))
                {
                    keys = reader.ReadToEnd().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                // Fetching by every key exports all of Store's subscriptions, and
                // AddOrUpdateSubscriptions writes them into Store2.
                var exported = management.GetSubscriptionsByKeys("Store", keys);
                management.AddOrUpdateSubscriptions("Store2", exported);

                var imported = StoreClient(host.Endpoint("/Obrotro/SubscriptionsStore/Store2")).GetSubscription(@"EXAMPLE\alice", "Farm1.Notepad");
                // The imported copy keeps the original id and status.
                Assert.Equal(id, imported.SubscriptionId);
                Assert.Equal("subscribed", imported.Status);
            }
        }

        /// <summary>
        /// Two servers' subscription services on loopback, each with the store "Store" (a web
        /// application of the installation, whose service reference names its store service); the
        /// first synchronises that store from the second's.
        /// </summary>
        [Fact]
        public void SynchroniserCopiesASubscriptionFromTheOtherServersStore()
        {
            // Both the service control and the dictionary are renamed from Store to the web
            // application's service reference, so that the store is found under that name in the
            // installation.
            string configuration = HostConfiguration()
                .Replace("<serviceControl name=\"Store\"", "<serviceControl name=\"" + StoreServiceRef + "\"")
                .Replace("<add name=\"Store\" location=", "<add name=\"" + StoreServiceRef + "\" location=");
            // The installation is written inside the test folder. The previous MONO_REGISTRY_PATH
            // is saved so that the finally block can restore it.
            string registry = Path.Combine(folder, "mono-registry");
            WriteInstallation(registry);
            string monoRegistry = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            try
            {
                // The server being copied from is started first, so its synchroniser port can be
                // read from its configuration.
                using (var other = Start(configuration))
                {
                    // A loopback name: the host gives every 127.0.0.1 address of its configuration a port of its own.
                    string address = "localhost:" + new Uri(Regex.Match(other.Configuration, @"net\.tcp://[\d.]+:\d+/Obrotro/Subscriptions/SubscriptionsSynchroniser").Value).Port;
                    // Only the local host gets a cluster entry naming the other server and its
                    // Store, so copying goes one way.
                    using (var local = Start(configuration.Replace("<clusters />", "<clusters><add name=\"Other\" address=\"" + address + "\"><stores><add name=\"Store\" /></stores></add></clusters>")))
                    {
                        // The subscription is made only on the other server, so finding it locally
                        // afterwards shows it was copied.
                        StoreClient(other.Endpoint(StorePath)).AddSubscription(@"EXAMPLE\alice", "Farm1.Notepad", "subscribed", new SubscriptionProperties());

                        // The synchroniser is asked to start a run now, and the copy is checked as
                        // soon as the call returns.
                        new SubscriptionsSynchroniserClient(new SubscriptionsSynchroniserClientSettingsBase { Enabled = true, Endpoint = Endpoint(local.Endpoint("/Obrotro/Subscriptions/SubscriptionsSynchroniser"), TransferMode.Streamed) })
                            .NotifySynchronisationStart();

                        var copied = StoreClient(local.Endpoint(StorePath)).GetSubscription(@"EXAMPLE\alice", "Farm1.Notepad");
                        // A missing copy fails the test with the local host's log as the message.
                        Assert.True(copied != null, local.Log("SubscriptionsStore.log"));
                        Assert.Equal("subscribed", copied.Status);
                    }
                }
            }
            finally
            {
                // The environment variable is process-wide, so it is restored even when the test
                // fails.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", monoRegistry);
            }
        }

        [Fact]
        public void UnauthenticatedEndpointKeepsItsStreamedTransfer()
        {
            // No host is started. These addresses only serve to build bindings, so nothing listens
            // on these ports.
            var tcp = Endpoint(new Uri("net.tcp://127.0.0.1:9017/Obrotro/Subscriptions/SubscriptionsSynchroniser"), TransferMode.Streamed);
            var http = Endpoint(new Uri("http://127.0.0.1:9018/Obrotro/SubscriptionsStore/Store"), TransferMode.Streamed);
            // Turning authentication off must leave streamed transfer in place on both the TCP and
            // the HTTP binding.
            tcp.AuthenticationMode = http.AuthenticationMode = AuthenticationMode.none;

            Assert.Equal(TransferMode.Streamed, ((NetTcpBinding)tcp.GetBinding()).TransferMode);
            Assert.Equal(TransferMode.Streamed, ((BasicHttpBinding)http.GetBinding()).TransferMode);
        }

        /// <summary>
        /// The installation that the services look the store up in: the platform's registry values
        /// (Mono's registry) and a file-based framework repository holding the store's web application.
        /// </summary>
        private void WriteInstallation(string registry)
        {
            string repository = Path.Combine(folder, "repository");
            // Mono keeps registry keys as folders, each holding a values.xml. This is the platform
            // key that holds InstallDir and the framework controller's type and assembly path.
            string platformKey = Path.Combine(registry, "LocalMachine", "software", "obrotro", "deliveryservices");
            Directory.CreateDirectory(Path.Combine(platformKey, "frameworkcontrollerdata"));
            File.WriteAllText(Path.Combine(platformKey, "values.xml"), "<values>"
                + "<value name=\"InstallDir\" type=\"string\">" + folder + "</value>"
                + "<value name=\"FrameworkControllerType\" type=\"string\">Obrotro.DeliveryServices.Framework.FileBased.FrameworkController</value>"
                + "<value name=\"FrameworkControllerAssemblyPath\" type=\"string\">" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "</value></values>");
            // The controller's own subkey names the repository directory, which is the same path
            // given to the controller below.
            File.WriteAllText(Path.Combine(platformKey, "frameworkcontrollerdata", "values.xml"), "<values><value name=\"DirectoryPath\" type=\"string\">" + repository + "</value></values>");

            // The class's instance factory is WebApplicationInstance, so the controller builds the
            // store's instance as a web application.
            var webApplication = new FeatureClass
                                 {
                                     Type = Guid.NewGuid(), Name = "Store", Version = "1.0.0.0", LocalisationPath = "loc", TitleKey = "title", DescriptionKey = "description",
                                     DirectoryPath = folder, InstanceFactoryType = typeof(WebApplicationInstance).AssemblyQualifiedName
                                 };
            // Site 1 and virtual path /Store are the data that the final assertion expects to
            // produce the service reference 1__Store.
            var store = new FeatureInstanceDTO
                        {
                            Id = Guid.NewGuid(), ClassType = webApplication.Type, Deployed = true,
                            Data = new List<FeatureInstanceDataDTO>
                                   {
                                       new FeatureInstanceDataDTO { Name = "SiteID", Value = "1" },
                                       new FeatureInstanceDataDTO { Name = "VirtualPath", Value = "/Store" },
                                       new FeatureInstanceDataDTO { Name = "Friendly Name", Value = "Store" }
                                   },
                            ReadOnlyData = new List<FeatureInstanceDataDTO>(),
                            ParameterData = new List<FeatureInstanceDataDTO>()
                        };
            var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", repository } });
            // Classes and instances are filled in memory, and Save writes them to the repository.
            controller.PopulateData(null, null, null, new List<FeatureClass> { webApplication }, new List<FeatureInstanceDTO> { store });
            controller.Save();
            // A wrong service reference fails here, not later as a missing synchronised copy.
            Assert.Equal(StoreServiceRef, ((WebApplicationInstance)controller.GetInstance(store.Id)).ServiceRef);
        }

        private static string HostConfiguration()
        {
            // This is the host's configuration file from the test output, which the tests edit as
            // text before starting a host.
            return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SubscriptionServicesHostTests.Exe + ".config"));
        }

        private static HostedService Start(string configuration)
        {
            // Addresses are always taken from the host object, because the host gives each
            // loopback address of the configuration a port of its own.
            var host = new HostedService(SubscriptionServicesHostTests.Exe, configuration);
            // On a missing endpoint line, the host is disposed before the exception is thrown,
            // because the caller never receives it.
            if (!host.WaitForLog("SubscriptionsStore.log", "opened endpoint at: (" + host.Endpoint(StorePath) + ")"))
            {
                string log = host.Log("SubscriptionsStore.log");
                host.Dispose();
                throw new InvalidOperationException("The subscription services did not start: " + log);
            }

            return host;
        }

        private static SubscriptionsStoreClient StoreClient(Uri endpoint)
        {
            // Store calls leave the transfer mode unset, unlike the streamed management and
            // synchroniser clients.
            return new SubscriptionsStoreClient(new SubscriptionsStoreClientSettingsBase { Enabled = true, Endpoint = Endpoint(endpoint, null) });
        }

        private static ClientEndpointBase Endpoint(Uri uri, TransferMode? transferMode)
        {
            // Every client uses Windows authentication with port sharing off. A null transferMode
            // leaves TransferMode unset.
            return new ClientEndpointBase
                   {
                       Uri = uri,
                       AuthenticationMode = AuthenticationMode.windows,
                       PortSharingEnabled = false,
                       TransferMode = transferMode,
                       OpenTimeout = TimeSpan.FromSeconds(30),
                       CloseTimeout = TimeSpan.FromSeconds(10),
                       SendTimeout = TimeSpan.FromSeconds(30)
                   };
        }
    }
}
