using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.InstallControllerCustomAction;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The install controller's custom actions in the order the installer runs them, each called
    /// as Windows Installer calls it. They keep their data where the installer keeps it on this
    /// system (the common application data folder); what the test adds there is taken out again.
    /// </summary>
    public class InstallControllerActionTests : IDisposable
    {
        private const string Plugin = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\OneTimeConfiguration";
        private static readonly string BackupRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obrotro", "Storefront Install");
        private readonly string _folder = TestEnvironment.NewFolder();
        private readonly bool _backupRootExisted = Directory.Exists(BackupRoot);
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly Session _session;

        public InstallControllerActionTests()
        {
            _properties["MsiLogFileLocation"] = Path.Combine(_folder, "msi.log");
            _session = new Session(_properties);
        }

        public void Dispose()
        {
            if (!_backupRootExisted && Directory.Exists(BackupRoot))
            {
                Directory.Delete(BackupRoot, true);
            }
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Obrotro", false);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void SettingsArePreservedAcrossTheInstallAndOldSnapshotsCleanedUp()
        {
            _properties["ProductVersion"] = "3.0.0.0";
            Assert.Equal(ActionResult.Success, Invoke("PopulateCustomActionData"));
            Assert.Equal("Version=3.0.0.0", _session["ConfigurePreInstallConfiguration"]);
            Assert.Equal("Version=3.0.0.0", _session["ConfigurePostInstallConfiguration"]);
            // The cancel button is hidden.
            Assert.Contains("CommonData: 1: 2 2: 0", File.ReadAllText(_properties["MsiLogFileLocation"]));

            // A deferred action without its version fails.
            Assert.Equal(ActionResult.Failure, Invoke("ConfigurePreInstallConfiguration"));

            SetPluginEnabled("False");
            _properties["CustomActionData"] = _session["ConfigurePreInstallConfiguration"];
            Assert.Equal(ActionResult.Success, Invoke("ConfigurePreInstallConfiguration"));
            // The new version's files bring the plug-in's default back; the setting is put back after.
            SetPluginEnabled("True");
            _properties["CustomActionData"] = _session["ConfigurePostInstallConfiguration"];
            Assert.Equal(ActionResult.Success, Invoke("ConfigurePostInstallConfiguration"));
            using (RegistryKey plugin = Registry.LocalMachine.OpenSubKey(Plugin))
            {
                Assert.Equal("False", plugin.GetValue("IsEnabled"));
            }
            Assert.False(File.Exists(Path.Combine(BackupRoot, "CustomActionData.dict")));

            // Snapshots up to the first version of the product go, later ones stay; so do the product keys.
            Directory.CreateDirectory(Path.Combine(BackupRoot, "1.2.0.0", "Framework"));
            Directory.CreateDirectory(Path.Combine(BackupRoot, "3.0.0.0", "Framework"));
            Registry.LocalMachine.CreateSubKey(StoreFrontRegistry.PlatformRegistryKeyPath).Close();
            Assert.Equal(ActionResult.Success, Invoke("ConfigurationCleanUp"));
            Assert.Equal(new[] { Path.Combine(BackupRoot, "3.0.0.0") }, Directory.GetDirectories(BackupRoot));
            Assert.Null(Registry.LocalMachine.OpenSubKey(StoreFrontRegistry.PlatformRegistryKeyPath));
            Assert.Null(Registry.LocalMachine.OpenSubKey(StoreFrontRegistry.AdminRegistryKeyPath));
        }

        private ActionResult Invoke(string entryPoint)
        {
            return CustomActionHost.Invoke(typeof(CustomActions), entryPoint, _session);
        }

        private static void SetPluginEnabled(string value)
        {
            using (RegistryKey plugin = Registry.LocalMachine.CreateSubKey(Plugin))
            {
                plugin.SetValue("IsEnabled", value);
            }
        }
    }
}
