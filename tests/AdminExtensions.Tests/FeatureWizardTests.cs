/*
 * Exercises the console's feature wizards end to end. Each test builds a framework record with
 * Framework, whose fluent calls collect class and instance XML in memory and reach disk only when
 * Write runs. It then opens the console through Console.Open and asserts on the transcript string
 * that the wizard job returns. Framework's constructor registers the web application class first.
 * Application then gives each virtual path a site directory holding an empty web.config and
 * records it in Configurations, and Feature hangs an instance under a parent instance id. All six
 * tests share one ConsoleHost, so each one writes a fresh Framework.xml before the console opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AdminConsole.Tests;
using Xunit;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// The feature extensions' wizards walked on input made here, through the console's business
    /// logic and modules in pwsh, over services that the framework records beside the console. The
    /// IIS reads come from a stand-in (Cmdlets/IisStandIn.psm1); creating a web application or
    /// deploying a web feature goes to IIS, which pwsh cannot reach on Linux: there the wizard's
    /// command and its arguments are checked, with the error the wizard shows.
    /// </summary>
    public class FeatureWizardTests : IClassFixture<ConsoleHost>
    {
        /// <summary>
        /// Closing text of the errors reported when the cmdlets run where Windows principals are
        /// unavailable; four tests append it to their expected error lines.
        /// </summary>
        private const string NoWindowsPrincipals = "Windows Principal functionality is not supported on this platform.";

        /// <summary>
        /// xUnit builds this fixture once for the class and passes the same instance to every test,
        /// so files under host.Root carry over from test to test.
        /// </summary>
        private readonly ConsoleHost host;

        public FeatureWizardTests(ConsoleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void TheStoreWizardRefusesANameInUseAndCreatesTheStoreItIsGiven()
        {
            // Sales must be in the record before the console opens so that the wizard's first try
            // at that name is refused and it goes on to Marketing.
            new Framework(host).Service(Framework.Authentication, "/Obrotro/Authentication", "Authentication Service")
                .Service(Framework.Store, "/Obrotro/Sales", "Sales").Write();

            string transcript = Console.Open(host, console => console.CreateStore());

            Assert.Contains("name Sales: Store name already taken, please select a different name.", transcript);
            Assert.Contains("ran Install-DSStoreService -FriendlyName \"Marketing\" -SiteId \"1\" -VirtualPath \"/Obrotro/Marketing\" -FarmName \"Farm1\" -Servers \"System.String[]\" -TransportType \"Http\" -ServicePort \"80\"", transcript);
            Assert.Contains("logged: An error occurred when creating a Store Service. / An error occurred running the command Install-DSStoreService. / " + NoWindowsPrincipals, transcript);
            // Marketing's install fails with the logged error, so the store list that ends the
            // transcript still holds only Sales.
            Assert.EndsWith("stores: Sales", transcript);
        }

        [Fact]
        public void TheAuthenticationServiceWizardRefusesAMalformedPathAndDeploysTheChosenProtocols()
        {
            // The protocol chosen in the update dialog: its feature class installed, a child of the service.
            new Framework(host).Service(Framework.Authentication, "/Obrotro/Authentication", "Authentication Service")
                .Class(IntegratedWindows, Framework.Authentication).Write();
            // Writes one package file per feature into the install folder beside CONSOLE_FOLDER,
            // with the keywords as semicolon-separated key=value pairs. ExplicitForms is
            // SelectedByDefault with DisplayIndex 1 and IntegratedWindows has DisplayIndex 2,
            // which gives the listing "_ExplicitForms (chosen), _IntegratedWindows" checked below.
            host.Pwsh(@"
$packages = [IO.Directory]::CreateDirectory(""$env:CONSOLE_FOLDER/../install/FeaturePackages\"").FullName
function New-Package($id, $title, $keywords) {
    $package = [System.IO.Packaging.Package]::Open([IO.Path]::Combine($packages, ""$title.zip""), 'Create')
    $package.PackageProperties.Identifier = $id; $package.PackageProperties.Title = $title; $package.PackageProperties.Version = '1.0.0.0'
    $package.PackageProperties.Keywords = $keywords; $package.Close() }
New-Package '" + Framework.Authentication + @"' 'AuthenticationService' ''
New-Package '" + ExplicitForms + @"' 'ExplicitForms' 'IsAuthPackage=true;ProtocolChoice=ExplicitForms;SelectedByDefault=true;DisplayIndex=1;directDependencies=" + Framework.Authentication + @"'
New-Package '" + IntegratedWindows + @"' 'IntegratedWindows' 'IsAuthPackage=true;ProtocolChoice=IntegratedWindows;DisplayIndex=2'");

            string transcript = Console.Open(host, console => console.CreateAuthenticationService());

            // The path without a leading slash is refused; the corrected "/Obrotro/SignIn" is the
            // one the install command receives.
            Assert.Contains("path Obrotro/SignIn: Please specify a valid virtual path. example: \"/vfname\"", transcript);
            Assert.Contains("methods: _ExplicitForms (chosen), _IntegratedWindows", transcript);
            Assert.Contains("ran Install-DSAuthenticationService -FriendlyName \"Sign In\" -SiteId \"1\" -VirtualPath \"/Obrotro/SignIn\"", transcript);
            Assert.Contains("An error occurred running the command Install-DSAuthenticationService. / " + NoWindowsPrincipals, transcript);
            Assert.Contains("deploy: " + ExplicitForms + "; install: ExplicitForms", transcript);
            Assert.Contains("refused: Choose an authentication method:", transcript);
            // The protocol update targets the service already in the record at
            // /Obrotro/Authentication, not the new path whose install failed.
            Assert.Contains("ran Update-DSProtocolsDeployed -SiteId \"1\" -VirtualPath \"/Obrotro/Authentication\"", transcript);
            Assert.Contains("error: not saved / An error occurred running the command Update-DSProtocolsDeployed. / " + NoWindowsPrincipals, transcript);
        }

        [Fact]
        public void TheReceiverForWebWizardRefusesAMalformedStoreAddressAndItsSiteKeepsTheTrustedShortcutAddresses()
        {
            // Kept in a variable because Application is called on its own here and Write must come
            // after it.
            var framework = new Framework(host).Service(Framework.Store, "/Obrotro/Sales", "Sales");
            // The receiver site already at /Obrotro/SalesWeb1 sits beside the path
            // /Obrotro/SalesWeb that the wizard's install command is expected to receive.
            framework.Application(Framework.WebReceiver, "/Obrotro/SalesWeb1", "Sales Web");
            framework.Write();

            string transcript = Console.Open(host, console => console.CreateReceiverForWebSite());

            Assert.Contains("remote store address: Please enter a valid url.", transcript);
            Assert.Contains("ran Install-DSWebReceiver -FriendlyName \"SalesSuffix\" -SiteId \"1\" -VirtualPath \"/Obrotro/SalesWeb\" -HostBaseUrl \"https://server.example.test/\" -UseHttps \"True\" -StoreUrl \"https://server.example.test/Obrotro/Sales\"", transcript);
            Assert.Contains("An error occurred running the command Install-DSWebReceiver. / " + NoWindowsPrincipals, transcript);
            Assert.EndsWith("trusted: https://intranet.example.test/", transcript);
        }

        [Fact]
        public void LegacySupportDropsTheDefaultStoreItIsTurnedOffForAndMakesAStoreWithItTheDefault()
        {
            var framework = new Framework(host).Service(Framework.Store, "/Obrotro/Marketing", "Marketing");
            // Sales is a plain web application carrying the store feature and both legacy
            // features, while Marketing is a store service without them.
            string sales = framework.Application(Framework.WebApplication, "/Obrotro/Sales", "Sales");
            framework.Feature(Framework.Store, sales);
            framework.Feature(PnaAuthentication, sales);
            framework.Feature(PnaResources, sales);
            // The redirect feature is hung on the site root "/", whose directory becomes sites
            // itself because trimming "/" leaves an empty name.
            framework.Feature(PnaRedirect, framework.Application(Framework.WebApplication, "/", "Default Web Site"));
            framework.Write();

            string transcript = Console.Open(host, console => console.EnableLegacySupport());

            Assert.Contains("default when off: (None)", transcript);
            Assert.Contains("ran Enable-DSPnaSupport -siteId \"1\" -virtualPath \"/Obrotro/Marketing\" -allowUserPasswordChange \"False\"", transcript);
            Assert.Contains("An error occurred running the command Enable-DSPnaSupport. / " + NoWindowsPrincipals, transcript);
            Assert.EndsWith("default: https://server.example.test/Obrotro/Sales/PNAgent/config.xml", transcript);
            // Reads the web.config recorded for /Obrotro/Sales; Single throws unless exactly one
            // pnaProtocolResources element is there.
            XElement resources = XDocument.Load(framework.Configurations["/Obrotro/Sales"]).Descendants("pnaProtocolResources").Single();
            // The string cast yields null for a missing attribute, so a missing attribute fails
            // the comparison rather than throwing.
            Assert.Equal("Never", (string)resources.Attribute("changePasswordAllowed"));
        }

        [Fact]
        public void JoiningAServerGroupStartsTheJoinServiceAndInitiatesTheJoin()
        {
            // Writes a record holding only the web application class and no instances.
            new Framework(host).Write();

            string transcript = Console.Open(host, console => console.JoinServerGroup());

            // The "\n" ties the error line to the line directly after the start command.
            Assert.Contains("ran Start-DSClusterJoinService\nerror: failed / An error occurred running the command Start-DSClusterJoinService. / ServiceController enables", transcript);
            Assert.Contains("ran Start-DSClusterMemberJoin -authorizerHostName \"server1.example.test\" -authorizerPasscode \"ABCD1234\"", transcript);
            // The stop command is expected even though starting the join service failed.
            Assert.Contains("ran Stop-DSClusterJoinService", transcript);
        }

        [Fact]
        public void TheFirstTimeConfigurationWizardRefusesAnAddressWithAPathAndRollsBackTheServerGroupItCouldNotSetUp()
        {
            new Framework(host).Write();

            string transcript = Console.Open(host, console => console.ConfigureFirstTime());

            Assert.Contains("suggested: https://server.example.test/", transcript);
            Assert.Contains("address with a path: URL must refer to a valid local IIS website and virtual directory", transcript);
            Assert.Contains("ran Set-DSNewClusterEnvironment -hostBaseUrl \"https://server.example.test/\"", transcript);
            // The removal follows the failed set-up command; the next assertion checks that
            // failure.
            Assert.Contains("ran Remove-DSClusterEnvironment", transcript);
            Assert.Contains("An error occurred running the command Set-DSNewClusterEnvironment. / The FriendlyName value cannot be set on Unix.", transcript);
            // The error page is the last thing in the transcript.
            Assert.EndsWith("error page: An error occurred running the command Set-DSNewClusterEnvironment.", transcript);
        }

        /// <summary>
        /// Feature class ids used as package identifiers and as classes in the record; the three
        /// legacy ones get registered through Framework.Feature as children of the web application
        /// class.
        /// </summary>
        private const string ExplicitForms = "11111111-1111-1111-1111-111111111111";
        private const string IntegratedWindows = "79cb0b71-0f5f-4319-9a91-3eb60d5a1bf7";
        private const string PnaAuthentication = "f1f55e0e-d9d5-480d-ad12-076a6caec658";
        private const string PnaResources = "810a7f59-fa90-47e5-9a3f-4b5f7360de09";
        private const string PnaRedirect = "483c9336-09b4-4274-92a0-b7daf22a5890";
    }

    /// <summary>
    /// The framework's record of the services installed beside the console, as its cmdlets leave
    /// it: each service a web feature in a web application (the web application feature, 197) at a
    /// virtual path of web site 1, with its web.config.
    /// </summary>
    internal sealed class Framework
    {
        /// <summary>
        /// Same values as the matching constants in Services, so both builders record the same
        /// classes.
        /// </summary>
        public const string WebApplication = "1a6f66d6-1128-4c79-ad96-a7a0589f2d58";
        public const string Store = "879ab142-f796-4d9c-9523-a46848299025";
        public const string Authentication = "f6187c57-9ed1-4169-9c81-bfd94c9b1123";
        public const string WebReceiver = "d1f86b08-6a5e-4552-b773-ff7a84edd904";

        private readonly ConsoleHost host;
        /// <summary>
        /// Class XML keyed by class id; registering an id again replaces its entry instead of
        /// adding a second one.
        /// </summary>
        private readonly Dictionary<string, string> classes = new Dictionary<string, string>();
        /// <summary>
        /// Instance XML appended in call order and written out whole by Write.
        /// </summary>
        private string instances = string.Empty;

        public Framework(ConsoleHost host)
        {
            this.host = host;
            // Registered first, as an application class with no parent, so that Service and
            // Application always find it.
            Class(WebApplication, null, true);
        }

        /// <summary>The web.config of each web application by virtual path.</summary>
        public Dictionary<string, string> Configurations { get; } = new Dictionary<string, string>();

        /// <summary>A feature class; a web application class has any number of instances.</summary>
        public Framework Class(string id, string parent = null, bool application = false)
        {
            // Adds a parent element only when one is given, and application picks the factory
            // type. For example, Class(IntegratedWindows, Authentication) yields a parent of
            // Authentication and WebFeatureInstance.
            classes[id] = "<class><type>" + id + "</type><name>" + id + "</name><version>1.0.0.0</version>"
                + (parent == null ? string.Empty : "<parent>" + parent + "</parent>") + "<multiplicity>-1</multiplicity>"
                + "<localisationPath>loc</localisationPath><titleKey>title</titleKey><descriptionKey>description</descriptionKey>"
                + "<featurePath>" + host.Root + "</featurePath><instanceFactoryAssemblyPath>" + Path.Combine(host.Console, "Obrotro.DeliveryServices.Framework.Web.dll")
                + "</instanceFactoryAssemblyPath><instanceFactoryType>Obrotro.DeliveryServices.Framework.Web.Feature.Web."
                + (application ? "WebApplicationInstance" : "WebFeatureInstance") + "</instanceFactoryType></class>";
            return this;
        }

        /// <summary>A service of the feature class in a web application of its own.</summary>
        public Framework Service(string classId, string virtualPath, string friendlyName)
        {
            // Returns the builder rather than either id; use Application and Feature directly when
            // an id is needed as a parent.
            string application = Application(WebApplication, virtualPath, friendlyName);
            Feature(classId, application);
            return this;
        }

        /// <summary>A web application instance of the class; answers its id.</summary>
        public string Application(string classId, string virtualPath, string friendlyName)
        {
            // An unknown class is registered as a parentless application class, as happens to
            // WebReceiver in the receiver test.
            if (!classes.ContainsKey(classId))
            {
                Class(classId, null, true);
            }
            // Trimming turns "/Obrotro/Sales" into sites/Obrotro/Sales under host.Root, and turns
            // "/" into sites itself.
            string directory = Path.Combine(host.Root, "sites", virtualPath.Trim('/'));
            Directory.CreateDirectory(directory);
            // Keyed by the untrimmed virtual path; using a path again replaces its entry and
            // resets its web.config.
            Configurations[virtualPath] = Path.Combine(directory, "web.config");
            File.WriteAllText(Configurations[virtualPath], "<configuration />");
            // The application gets no parent and is placed in site 1 at the given path, with a
            // data item holding the directory path and another holding the web.config path.
            return Instance(classId, null, "<item><name>SiteID</name><value>1</value></item><item><name>VirtualPath</name><value>" + virtualPath
                + "</value></item><item><name>Directory</name><value>" + directory + "</value></item><item><name>Friendly Name</name><value>"
                + friendlyName + "</value></item><item><name>DeployFolder</name><value>" + directory + "</value></item><item><name>ConfigLocation</name><value>"
                + Configurations[virtualPath] + "</value></item><item><name>ConfigTypeName</name><value>Dotnet</value></item>");
        }

        /// <summary>A web feature instance of the class under the parent instance; answers its id.</summary>
        public string Feature(string classId, string parentId)
        {
            // An unknown feature class is registered as a child of the web application class with
            // the feature factory, as the legacy ids are.
            if (!classes.ContainsKey(classId))
            {
                Class(classId, WebApplication);
            }
            // Feature instances carry no data items, only their class and parent.
            return Instance(classId, parentId, string.Empty);
        }

        /// <summary>
        /// Can be called more than once; each call overwrites Framework.xml with everything added
        /// so far.
        /// </summary>
        public void Write()
        {
            // The repository folder may not exist yet on a fresh root, and WriteAllText does not
            // create folders.
            Directory.CreateDirectory(Path.Combine(host.Root, "repository"));
            File.WriteAllText(Path.Combine(host.Root, "repository", "Framework.xml"), "<framework xmlns=\"http://obrotro.com/delivery-services/2-0/framework/\"><features><classes>"
                + string.Concat(classes.Values) + "</classes><instances>" + instances + "</instances></features></framework>");
        }

        private string Instance(string classId, string parentId, string data)
        {
            // A new GUID on every call, so ids change from run to run and tests take them from the
            // return value.
            string id = Guid.NewGuid().ToString();
            // Every instance is marked deployed, with a parent element only when a parent id is
            // given.
            instances += "<instance><id>" + id + "</id><class>" + classId + "</class>" + (parentId == null ? string.Empty : "<parent>" + parentId + "</parent>")
                + "<deployed>true</deployed><data>" + data + "</data></instance>";
            return id;
        }
    }
}
