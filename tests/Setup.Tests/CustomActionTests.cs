/*
 * Runs installer custom actions in-process through CustomActionHost, with a Session built over the
 * _properties dictionary. Each test then checks the action's result, what it wrote to the
 * registry, to files and to the framework repository, and the MSI log. Dispose deletes the
 * Software\Obrotro registry tree, closes DSRegistry and removes the test folder. Tests that need
 * the framework first call ConfigureFramework, which writes the platform key pointing at a
 * file-based FrameworkController. ReplicatedFolders then reloads that repository to see what the
 * actions saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.WebReceiver.CustomActions;
using ProductInstallerCustomActions;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The installers' custom actions, called as Windows Installer calls them, with a session made
    /// here; the delivery services platform key is in Mono's registry, its framework repository and
    /// the files the actions change in a temporary folder.
    /// </summary>
    public class CustomActionTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a folder of its own.
        /// </summary>
        private readonly string _folder = TestEnvironment.NewFolder();
        /// <summary>
        /// The tests rely on the session seeing later changes to this dictionary, such as
        /// CustomActionData set after it is made, and on properties the actions set showing up
        /// here.
        /// </summary>
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly Session _session;

        public CustomActionTests()
        {
            // The actions log to this file; Log reads it back for the asserted messages.
            _properties["MsiLogFileLocation"] = Path.Combine(_folder, "msi.log");
            _session = new Session(_properties);
        }

        public void Dispose()
        {
            // Passing false means a missing tree is not an error, for tests that wrote no keys.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Obrotro", false);
            DSRegistry.Close();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MachineConfigOfEachDotNetVersionIsMergedAndUnmerged()
        {
            // %systemroot%/Microsoft.NET/<bitness>/<version>/Config/machine.config
            string windows = Path.Combine(_folder, "windows");
            // Points the actions' machine.config search at the temporary windows folder; it is
            // cleared again at the end of the test.
            Environment.SetEnvironmentVariable("systemroot", windows);
            string netFolder = Path.Combine(windows, "Microsoft.NET");
            // One 64-bit and one 32-bit version, each with a machine.config whose runtime element
            // is empty, so a merge or unmerge shows directly in that element.
            var configs = new[] { Path.Combine(netFolder, "Framework64", "v4.0.30319"), Path.Combine(netFolder, "Framework", "v2.0.50727") }
                .Select(version => Path.Combine(version, "Config", "machine.config")).ToList();
            foreach (string config in configs)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(config));
                File.WriteAllText(config, "<configuration><runtime /></configuration>");
            }
            // A third version folder with no machine.config, which the merge logs and passes over
            // while still returning Success.
            Directory.CreateDirectory(Path.Combine(netFolder, "Framework", "v1.1.4322"));

            Assert.Equal(ActionResult.Success, Invoke(typeof(ModifyMachineConfigCustomAction), "MergeDotNetMachineConfig"));
            // After merging, each config's runtime element holds generatePublisherEvidence with
            // enabled set to false.
            Assert.All(configs, config => Assert.Equal("false", XDocument.Load(config).Root.Element("runtime").Element("generatePublisherEvidence").Attribute("enabled").Value));
            Assert.Contains("Found 32-bit .NET version v1.1.4322 but it had no machine.config file", Log());

            Assert.Equal(ActionResult.Success, Invoke(typeof(ModifyMachineConfigCustomAction), "UnmergeDotNetMachineConfig"));
            // Unmerging takes the added element out again, leaving runtime empty as it was
            // written.
            Assert.All(configs, config => Assert.Empty(XDocument.Load(config).Root.Element("runtime").Elements()));
            Environment.SetEnvironmentVariable("systemroot", null);
        }

        [Fact]
        public void RegistryKeysLeftEmptyAreRemovedAndOnesInUseKept()
        {
            // The feature keys count their values; the product keys count only their subkeys.
            Registry.LocalMachine.CreateSubKey(@"Software\Obrotro\DeliveryServices\Features").Close();
            // One value keeps this key.
            using (RegistryKey instances = Registry.LocalMachine.CreateSubKey(@"Software\Obrotro\DeliveryServices\FeatureInstances"))
            {
                instances.SetValue("Store", "1");
            }
            // This key has one value but zero subkeys, so it counts as empty and is removed.
            using (RegistryKey management = Registry.LocalMachine.CreateSubKey(@"Software\Obrotro\DeliveryServicesManagement"))
            {
                management.SetValue("AdminMscFileLocation", "/opt/admin.msc");
            }

            Assert.Equal(ActionResult.Success, Invoke(typeof(CustomAction), "RemoveRegistryKeysIfEmpty"));

            // Features has no values and goes, the management key goes despite its value, and
            // FeatureInstances stays because of its one value.
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\DeliveryServices\Features"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\DeliveryServicesManagement"));
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\DeliveryServices\FeatureInstances"));
            // Access rules are not kept by this system's registry: the action logs that and goes on.
            Assert.Equal(ActionResult.Success, Invoke(typeof(CustomAction), "SetRegistryKeyPermissions"));
        }

        [Fact]
        public void FeatureInstanceCountGoesToItsPropertyAndFailsWithoutTheFramework()
        {
            // With no platform key written, the action returns Failure and sets no property.
            Assert.Equal(ActionResult.Failure, Invoke(typeof(FeatureUninstallCustomActions), "GetFeatureInstanceCount"));
            Assert.False(_properties.ContainsKey("FEATURE_INSTANCE_COUNT"));

            ConfigureFramework();
            // With an empty file repository the count is 0, read back through the session.
            Assert.Equal(ActionResult.Success, Invoke(typeof(FeatureUninstallCustomActions), "GetFeatureInstanceCount"));
            Assert.Equal("0", _session["FEATURE_INSTANCE_COUNT"]);
        }

        [Fact]
        public void ClientPackageFolderIsReplicatedAndRemovedWithItsPackages()
        {
            // The expected replicated folder name: INSTALLDIR, then a backslash and Receiver
            // Clients, compared exactly with the repository's names.
            string clients = Path.Combine(_folder, "install") + @"\Receiver Clients";
            ConfigureFramework();
            // The action reads INSTALLDIR from CustomActionData written as Key=Value.
            _properties["CustomActionData"] = "INSTALLDIR=" + Path.Combine(_folder, "install");

            Assert.Equal(ActionResult.Success, Invoke(typeof(WebReceiverCustomActions), "AddClientPackageReplication"));
            // Running the action a second time still leaves one entry, so the folder is not added
            // twice.
            Assert.Equal(ActionResult.Success, Invoke(typeof(WebReceiverCustomActions), "AddClientPackageReplication"));
            Assert.Equal(new[] { clients }, ReplicatedFolders());

            Directory.CreateDirectory(Path.Combine(clients, "Windows"));
            File.WriteAllText(Path.Combine(clients, "Windows", "Receiver.exe"), "client");
            // Uninstall deletes the folder with its files and takes its name out of the
            // repository's replicated folders.
            Assert.Equal(ActionResult.Success, Invoke(typeof(WebReceiverCustomActions), "UninstallClientPackages"));
            Assert.False(Directory.Exists(clients));
            Assert.Empty(ReplicatedFolders());
            // The action logs each CustomActionData key and value it read.
            Assert.Contains("Key is 'INSTALLDIR' value is '" + Path.Combine(_folder, "install") + "'", Log());
        }

        private ActionResult Invoke(Type type, string entryPoint)
        {
            // Each call uses the test's one session, so properties set by one action are seen by
            // the next.
            return CustomActionHost.Invoke(type, entryPoint, _session);
        }

        private string Log()
        {
            // The log file lies in the test folder and is removed with it.
            return File.ReadAllText(_properties["MsiLogFileLocation"]);
        }

        /// <summary>
        /// The platform key of an installation whose framework keeps its repository in a file.
        /// </summary>
        private void ConfigureFramework()
        {
            // Names the controller type and the assembly to load it from, with the data it is
            // built with; without this key GetFeatureInstanceCount fails.
            using (RegistryKey platform = Registry.LocalMachine.CreateSubKey(StoreFrontRegistry.PlatformRegistryKeyPath))
            {
                platform.SetValue("InstallDir", Path.Combine(_folder, "install"));
                platform.SetValue("FrameworkControllerType", typeof(FrameworkController).FullName);
                platform.SetValue("FrameworkControllerAssemblyPath", typeof(FrameworkController).Assembly.Location);
                using (RegistryKey data = platform.CreateSubKey("FrameworkControllerData"))
                {
                    // The same repository folder that ReplicatedFolders reads.
                    data.SetValue("DirectoryPath", Path.Combine(_folder, "repository"));
                }
            }
            // Closed once the keys are written, before any action runs.
            DSRegistry.Close();
        }

        private string[] ReplicatedFolders()
        {
            // A new controller over the same DirectoryPath; Load reads what the actions saved
            // there.
            var framework = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", Path.Combine(_folder, "repository") } });
            framework.Load();
            return framework.ReplicatedFolderNames.ToArray();
        }
    }
}
