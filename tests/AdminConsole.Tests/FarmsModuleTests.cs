/*
 * The test lays out a store folder whose web.config holds one old farm set entry and one user farm
 * mapping. It also writes the file-based framework's Framework.xml into host.Root/repository, the
 * folder that the host's framework installation names as its DirectoryPath. A pwsh script then
 * runs two commands on /Store of site 1, each through a runner made by the factory: one writes a
 * new farm set and the other reads the mappings. The test checks both the script's output and the
 * farm set that web.config holds afterwards.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The farms module's jobs through the command runner in pwsh: a store's farm set is written
    /// into the store service's web.config as WING farm settings, and the store's user farm
    /// mappings are found there.
    /// </summary>
    public class FarmsModuleTests : IClassFixture<ConsoleHost>
    {
        private readonly ConsoleHost host;

        public FarmsModuleTests(ConsoleHost host)
        {
            this.host = host;
        }

        [Fact]
        public void AStoresFarmSetIsWrittenAsWingFarmsAndItsUserMappingsAreFound()
        {
            string store = Path.Combine(host.Root, "store");
            Directory.CreateDirectory(store);
            string webConfig = Path.Combine(store, "web.config");
            // The old Farm1 entry must not survive, because the expected file holds only the two
            // farms that the script writes.
            File.WriteAllText(webConfig, @"<configuration><obrotro.deliveryservices>
  <wing><farmsets><farmset name=""Default""><add key=""Farm1"" value=""old.example.test,Name:Old"" /></farmset></farmsets></wing>
  <resourcesCommon><resourcesWingConfigurations><resourcesWingConfiguration name=""Default"" wingConfigurationName=""Default""><userFarmMappings>
    <userFarmMapping name=""Staff""><groups><group name=""Everyone"" sid=""S-1-1-0"" /></groups>
      <equivalentFarmSets><equivalentFarmSet name=""Sales""><primaryFarmRefs><farm name=""Sales"" /></primaryFarmRefs></equivalentFarmSet></equivalentFarmSets></userFarmMapping>
  </userFarmMappings></resourcesWingConfiguration></resourcesWingConfigurations></resourcesCommon>
</obrotro.deliveryservices></configuration>");

            // The framework's record of the store service: a web application instance at /Store of site 1.
            Directory.CreateDirectory(Path.Combine(host.Root, "repository"));
            // The instance refers to the class by the same GUID, and its SiteID and VirtualPath
            // data match what the commands are given below; featurePath and Directory both name
            // the store folder.
            File.WriteAllText(Path.Combine(host.Root, "repository", "Framework.xml"), @"<framework xmlns=""http://obrotro.com/delivery-services/2-0/framework/""><features>
  <classes><class><type>6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b12</type><name>Store</name><version>1.0.0.0</version><localisationPath>loc</localisationPath>
    <titleKey>title</titleKey><descriptionKey>description</descriptionKey><featurePath>" + store + @"</featurePath>
    <instanceFactoryAssemblyPath>" + Path.Combine(host.Console, "Obrotro.DeliveryServices.Framework.Web.dll") + @"</instanceFactoryAssemblyPath>
    <instanceFactoryType>Obrotro.DeliveryServices.Framework.Web.Feature.Web.WebApplicationInstance</instanceFactoryType></class></classes>
  <instances><instance><id>0c1e9c59-1b0c-4b38-9a52-6f0d3c1f2a01</id><class>6f4ad3a1-2f44-4ea8-9d5c-0c7d3f0a9b12</class><deployed>true</deployed>
    <data><item><name>SiteID</name><value>1</value></item><item><name>VirtualPath</name><value>/Store</value></item><item><name>Directory</name><value>" + store + @"</value></item></data>
  </instance></instances></features></framework>");

            // New-Farm fills a FarmSettings with fixed ports and load balancing on, and picks its
            // Platform from the farm type; each RunCommand gets a fresh runner from the factory.
            string output = host.Pwsh(@"
Add-Type -Path ""$env:CONSOLE_FOLDER/Obrotro.DeliveryServices.Admin.Wing.PowerShell.dll""
function New-Farm($name, $type, $transport, $servers) {
    $farm = [Obrotro.DeliveryServices.Admin.Wing.Model.FarmSettings]@{ FarmName = $name; Port = '8080'; TransportType = $transport; SSLRelayPort = '443'; LoadBalance = $true
        Platform = [Obrotro.DeliveryServices.Admin.Wing.Model.Platform]::ForFarmType($type) }
    $farm.Servers.AddRange([string[]]$servers); $farm
}
$farmset = [Obrotro.DeliveryServices.Admin.Wing.Model.Farmset]@{ Name = 'Default' }
$farmset.Farms.Add((New-Farm 'Sales' 'Web' 'SslRelay' 'xml1.example.test', 'xml2.example.test'))
$farmset.Farms.Add((New-Farm 'Apps' 'AppController' 'Https' 'apps.example.test'))
$null = [Obrotro.DeliveryServices.Admin.Wing.PowerShell.FarmsPowerShellModule]::new($factory)
$factory.Create().RunCommand([Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands.UpdateFarmSetCommand]::new(1, '/Store', $farmset))
$mappings = [Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands.GetUserMappingsCommand]::new(1, '/Store')
$factory.Create().RunCommand($mappings)
$mappings.HasUserMappings");

            // The Staff mapping already in web.config makes HasUserMappings true once
            // GetUserMappingsCommand has run.
            Assert.Equal("True", output);
            // Each farm becomes an add element keyed Farm1 or Farm2 in the order it was added,
            // with its servers first and then its settings: SslRelay is written as Transport:SSL,
            // Https as HTTPS, and LoadBalance $true as On.
            Assert.Equal(new[]
            {
                "Farm1=xml1.example.test,xml2.example.test,Name:Sales,XMLPort:8080,Transport:SSL,SSLRelayPort:443,LoadBalance:On,FarmType:Web",
                "Farm2=apps.example.test,Name:Apps,XMLPort:8080,Transport:HTTPS,SSLRelayPort:443,LoadBalance:On,FarmType:AppController"
            }, XDocument.Load(webConfig).Descendants("farmset").Elements("add").Select(farm => farm.Attribute("key").Value + "=" + farm.Attribute("value").Value));
        }
    }
}
