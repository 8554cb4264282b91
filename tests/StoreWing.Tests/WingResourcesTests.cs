/*
 * Runs resource enumeration end to end against two farm XML services started in the test process.
 * The constructor writes each farm's data file and starts a FarmServer on a loopback port. The
 * test then rewrites a store configuration template to point at those ports and reads it. A token
 * for the test user yields a request whose resource list must merge both farms' applications,
 * joining the one they share into a single aggregated resource with working icons. Dispose clears
 * the configuration override, stops both farms and deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FarmXmlService;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Configuration;
using Xunit;

namespace StoreWing.Tests
{
    public class WingResourcesTests : IDisposable
    {
        /// <summary>
        /// A unique temporary folder per test instance holds the farm data files and the rewritten
        /// configuration.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "storewing-" + Guid.NewGuid().ToString("N"));
        private readonly FarmServer farm1;
        private readonly FarmServer farm2;

        public WingResourcesTests()
        {
            Locator.Ensure();
            Directory.CreateDirectory(folder);
            // Both farms publish Notepad with the same name, title and folder, while Calculator
            // and Paint each exist on one farm only; the merge assertions depend on this overlap.
            farm1 = StartFarm("Farm1", "<Application name='Notepad' title='Notepad' folder='Accessories' users='alice' server='192.0.2.11:1494' icon='#3366CC' />" +
                                       "<Application name='Calculator' title='Calculator' folder='Accessories' users='alice' server='192.0.2.12:1494' icon='#CC3333' />");
            farm2 = StartFarm("Farm2", "<Application name='Notepad' title='Notepad' folder='Accessories' users='alice' server='192.0.2.21:1494' icon='#3366CC' />" +
                                       "<Application name='Paint' title='Paint' folder='Graphics' users='alice' server='192.0.2.22:1494' icon='#33AA55' />");
        }

        private FarmServer StartFarm(string name, string resources)
        {
            var file = Path.Combine(folder, name + ".xml");
            File.WriteAllText(file, "<Farm name='" + name + "'><User name='alice' domain='EXAMPLE' password='alice-secret' />" + resources + "</Farm>");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding to port 0 lets the operating system pick a free port; the port is read, then
            // released so the FarmServer can bind it.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new FarmServer(port, FarmData.Load(file));
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            farm1.Dispose();
            farm2.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SignedInUserGetsTheResourcesOfBothFarmsMergedWithIcons()
        {
            var config = Path.Combine(folder, "web.config");
            // The template's FARM1 and FARM2 placeholders become the loopback addresses of the two
            // farms.
            File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "store.config"))
                .Replace("FARM1", "127.0.0.1:" + farm1.Port).Replace("FARM2", "127.0.0.1:" + farm2.Port));
            ConfigurationUtil.ReadConfigurationFromFile(config);

            var factory = new ResourcesConfigurationParser().CreateRequestWrapperFactory("Default");
            var token = AccessTokenConverter.GetAccessToken("alice", "EXAMPLE", "alice-secret", "EXAMPLE", factory.WingAuthenticationConfiguration);
            var request = factory.Create(token);

            var resources = ResourceUtilities.FindResources(request).Resources;
            // The Default store's static configuration lists exactly the two farms named in the
            // template.
            Assert.Equal(2, new WingConfigurationParser().CreateWingManager().GetStaticWrapper("Default").Farms.Length);

            // Three names come back, not four, because Notepad from both farms appears only once.
            Assert.Equal(new[] { "Calculator", "Notepad", "Paint" }, resources.Select(r => r.DisplayName).OrderBy(n => n));
            var notepad = resources.Single(r => r.DisplayName == "Notepad");
            Assert.True(notepad.IsAggregatedResource);
            var images = new WingResourceImageManager().GetImageCollection(notepad.Resource);
            // 0x89 followed by 'P', 'N' and 'G' is the PNG file signature; here a 32-pixel PNG is
            // requested.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, images.GetImage(ImageFormat.Png, 32, null).Content.Take(4));
            // An ICO file starts with a reserved zero word followed by type 1.
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, images.GetIco(OperatingSystemIconFormat.Vista).Content.Take(4));
        }
    }
}
