/*
 * Drives the installer's ConfigurationController in process, with the registry, local groups and
 * IIS state kept under a per-test temporary folder. Each test writes the platform key and puts the
 * binary directory first on PATH before the controller is built. Disposal deletes the keys, clears
 * the environment variables and restores PATH. The tests cover restoring a snapshot into the
 * framework repository, groups, IIS and registry. They also cover rejecting a repository with no
 * features, pruning snapshot folders by version, and round-tripping preserved registry values
 * through XML text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.InstallController;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The installer's configuration controller (what the custom actions call) in process under Mono,
    /// with the platform key in Mono's registry and the snapshots under a temporary backup root.
    /// </summary>
    public class InstallControllerTests : IDisposable
    {
        /// <summary>
        /// This initializer runs before the constructor body, and creating the host first runs
        /// FrameworkHost's static constructor. MONO_REGISTRY_PATH is therefore set before
        /// Registry.LocalMachine is first used.
        /// </summary>
        private readonly FrameworkHost host = new FrameworkHost();
        private readonly string backupRoot;
        private readonly string repository;
        private readonly ConfigurationController controller;
        /// <summary>
        /// Captured by its initializer before the constructor prepends the binary directory, so
        /// Dispose can put the original PATH back.
        /// </summary>
        private readonly string path = Environment.GetEnvironmentVariable("PATH");

        public InstallControllerTests()
        {
            backupRoot = Path.Combine(host.Root, "Store Install");
            repository = Path.Combine(host.Root, "repository");
            // The platform key gets the install directory and a DirectoryPath naming the same
            // repository folder that the tests open with their own FrameworkController.
            using (RegistryKey platform = Registry.LocalMachine.CreateSubKey(StoreFrontRegistry.PlatformRegistryKeyPath))
            {
                platform.SetValue("InstallDir", Path.Combine(host.Root, "install"));
                platform.CreateSubKey("FrameworkControllerData").SetValue("DirectoryPath", repository);
            }
            DSRegistry.Close();
            // regedit.exe (the stand-in, copied beside the tests) is found on the PATH.
            Environment.SetEnvironmentVariable("PATH", FrameworkHost.BinDirectory + Path.PathSeparator + path);
            // The session starts with no properties, and the backup root is a folder under the
            // host root whose name contains a space.
            controller = new ConfigurationController(backupRoot, new Session(new Dictionary<string, string>()));
        }

        public void Dispose()
        {
            // Passing false makes a key that the test never created no error.
            Registry.LocalMachine.DeleteSubKeyTree(StoreFrontRegistry.PlatformRegistryKeyPath, false);
            Registry.LocalMachine.DeleteSubKeyTree(StoreFrontRegistry.AdminRegistryKeyPath, false);
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", null);
            Environment.SetEnvironmentVariable("IIS_ROOT", null);
            DSRegistry.Close();
            Environment.SetEnvironmentVariable("PATH", path);
            host.Dispose();
        }

        [Fact]
        public void NewestSnapshotNotNewerThanTheInstalledVersionIsRestored()
        {
            Environment.SetEnvironmentVariable("LOCAL_GROUPS_ROOT", Path.Combine(host.Root, "groups"));
            Environment.SetEnvironmentVariable("IIS_ROOT", Path.Combine(host.Root, "iis"));
            IisManagerFactory.AssemblyPath = Path.Combine(FrameworkHost.BinDirectory, "Obrotro.DeliveryServices.Web.IIS8.dll");
            IisManagerFactory.IisManagerType = "Obrotro.DeliveryServices.Web.IIS8.Impl.WebManager8";
            IIISManager iis = IisManagerFactory.Create();
            iis.CreateApplication(iis.Sites.Single(), "/Store", Path.Combine(host.Root, "deploy"));

            // The configured framework: a web application instance of a class with a local group.
            var framework = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", repository } });
            framework.Load();
            FeatureClass webClass = StoreClass();
            framework.AddClass(webClass);
            // SiteID 1 and /Store match the application just created under the only site, which is
            // where the restored pool must end up.
            var data = new Dictionary<string, string> { { "DeployFolder", Path.Combine(host.Root, "deploy") }, { "SiteID", "1" }, { "VirtualPath", "/Store" } };
            Guid instanceId = framework.CreateInstance(webClass, null, new InstanceProperties(data)).Id;

            // Its snapshot as version 1.0.0.0 keeps it: framework repository, group members, pool.
            string snapshot = Path.Combine(backupRoot, "1.0.0.0");
            // Every snapshot file is written encrypted. Framework.xml is copied from the
            // repository while the instance exists, and the pool file is named after the instance
            // id.
            WriteEncrypted(Path.Combine(snapshot, "Framework", "Framework.xml"), File.ReadAllText(Path.Combine(repository, "Framework.xml")));
            WriteEncrypted(Path.Combine(snapshot, "Accounts", "FeatureGroupMembership.grps"), @"StoreUsers|HOST\StoreUsers||HOST\alice");
            WriteEncrypted(Path.Combine(snapshot, "Accounts", instanceId + ".apppool"), @"StorePool|IIS APPPOOL\StorePool");
            WriteEncrypted(Path.Combine(snapshot, "Registry", "DeliveryServicesManagement.reg"),
                "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + StoreFrontRegistry.AdminRegistryKeyPath + "]\r\n\"InstallDir\"=\"/opt/admin\"\r\n");
            Directory.CreateDirectory(Path.Combine(backupRoot, "2.0.0.0", "Framework"));
            framework.DeleteInstance(instanceId, false);

            var progress = new List<int>();
            controller.NotifyProgress += (sender, args) => progress.Add(args.CompletedProgress);
            // With version 1.5, the newest snapshot that is not newer is 1.0.0.0.
            controller.ConfigurePostInstallConfiguration(new Version(1, 5));

            var restored = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", repository } });
            restored.Load();
            // The checks cover each snapshot part. The instance is back in a freshly loaded
            // repository, and the group file holds its description line followed by the member. A
            // new IIS manager sees StorePool on the application, and the admin key from the .reg
            // file exists. Progress is reported seven times, 0 through 6.
            Assert.Equal("/Store", restored.GetInstance(instanceId).Data["VirtualPath"]);
            Assert.Equal(new[] { "Store users", @"HOST\alice" }, File.ReadAllLines(Path.Combine(host.Root, "groups", "StoreUsers")));
            Assert.Equal("StorePool", IisManagerFactory.Create().FindApplication(1, "/Store").AppPool);
            Assert.Equal("/opt/admin", Registry.LocalMachine.OpenSubKey(StoreFrontRegistry.AdminRegistryKeyPath).GetValue("InstallDir"));
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6 }, progress);
        }

        [Fact]
        public void RepositoryWithoutFeaturesIsAReadError()
        {
            const string noFeatures = "<framework xmlns=\"http://obrotro.com/delivery-services/2-0/framework/\"></framework>";
            Directory.CreateDirectory(repository);
            File.WriteAllText(Path.Combine(repository, "Framework.xml"), noFeatures);
            var framework = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", repository } });
            // The exception type is in both Framework.FileBased and InstallController, so it is matched by name.
            Assert.Equal("FeaturesDTOException", Assert.ThrowsAny<Exception>(() => framework.Load()).GetType().Name);
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(noFeatures)))
            {
                // FrameworkDTO.Read on the same text throws the same-named exception, so the
                // rejection holds for a stream as well as for a repository folder.
                Assert.Equal("FeaturesDTOException", Assert.ThrowsAny<Exception>(() => Obrotro.DeliveryServices.Framework.FileBased.DataObjects.FrameworkDTO.Read(stream)).GetType().Name);
            }
        }

        [Fact]
        public void SnapshotsOlderThanAVersionAreDeletedAndThenTheEmptyRoot()
        {
            foreach (string version in new[] { "1.0.0.0", "1.2.99.0", "3.0.0.0" })
            {
                Directory.CreateDirectory(Path.Combine(backupRoot, version, "Framework"));
            }

            controller.DeleteSnapshotsOlderThan(new Version("1.2.99.0"), true);
            Assert.Equal(new[] { "3.0.0.0" }, Directory.GetDirectories(backupRoot).Select(Path.GetFileName));

            // The second argument governs the root: with false the backup root still exists
            // afterwards, and the same call with true removes the root as well.
            controller.DeleteSnapshotsOlderThan(new Version("3.0.0.0"), false);
            Assert.True(Directory.Exists(backupRoot));
            controller.DeleteSnapshotsOlderThan(new Version("3.0.0.0"), true);
            Assert.False(Directory.Exists(backupRoot));
        }

        [Fact]
        public void PreservedRegistryValuesSurviveAsSerializedText()
        {
            const string plugin = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\OneTimeConfiguration";
            Registry.LocalMachine.CreateSubKey(plugin).SetValue("IsEnabled", "False");
            var lookup = new PreserveRegistryLookup { new PreserveRegistryLookupEntry(plugin, "IsEnabled") };
            // Populate captures the current value, False. The XML text is deserialized only after
            // the key is set to True, and writing those values back has to restore False.
            controller.PopulateRegistryValuesToPreserve(lookup);
            string serialized = lookup.GetSerializedList();

            Registry.LocalMachine.CreateSubKey(plugin).SetValue("IsEnabled", "True");
            var values = (PreserveRegistryLookup)new XmlSerializer(typeof(PreserveRegistryLookup)).Deserialize(XmlReader.Create(new StringReader(serialized)));
            controller.WriteRegistryValuesToPreserve(values);

            Assert.Equal("False", Registry.LocalMachine.OpenSubKey(plugin).GetValue("IsEnabled"));
        }

        private FeatureClass StoreClass()
        {
            string classFolder = Path.Combine(host.Root, "features", "Store");
            Directory.CreateDirectory(Path.Combine(classFolder, "template"));
            File.WriteAllText(Path.Combine(classFolder, "template", "web.config"), "<configuration/>");
            // The StoreUsers group's description is what appears as the first line of the restored
            // group file.
            return new FeatureClass
            {
                Type = FeatureInstanceExtensions.WebApplicationClassId,
                Name = "Store",
                Version = "1.0.0.0",
                LocalisationPath = "loc",
                TitleKey = "title",
                DescriptionKey = "description",
                DirectoryPath = classFolder,
                TemplateFiles = new FolderDTO { Name = "template", Files = new[] { new FileDTO { Name = "web.config" } } },
                ClassDependencies = new List<FeatureDependency>(),
                ActiveDirectoryGroups = new List<GroupDTO> { new GroupDTO { Name = "StoreUsers", Description = "Store users" } },
                InstanceFactoryType = "Obrotro.DeliveryServices.Framework.Feature.Abstractions.BasicFeatureInstanceBase`1[[Obrotro.DeliveryServices.Framework.Deployment.Steps.BasicFeatureDeployer, Obrotro.DeliveryServices.Framework.Deployment.Steps]], Obrotro.DeliveryServices.Framework"
            };
        }

        /// <summary>
        /// Creates the parent folders, then encrypts the UTF-8 text with DPAPI at machine scope and
        /// no extra entropy.
        /// </summary>
        private static void WriteEncrypted(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(text), null, DataProtectionScope.LocalMachine));
        }
    }
}
