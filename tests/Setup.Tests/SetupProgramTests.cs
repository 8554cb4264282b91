using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The server setup run from its program folder as the README runs it, on a copy of its media.
    /// </summary>
    public class SetupProgramTests : IDisposable
    {
        private const string ArpKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\ObrotroDeliveryServices";
        private readonly string _folder = TestEnvironment.NewFolder();

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void InstallPutsTheDefaultRolesInPlaceAndUninstallTakesOutTheNamedOnes()
        {
            string media = TestEnvironment.CopyMedia(_folder);
            string installDir = Path.Combine(_folder, "DeliveryServices");
            string msi = Path.Combine(_folder, "msi");
            // An earlier management console, which the install replaces, and its uninstall entry.
            Directory.CreateDirectory(msi);
            File.WriteAllText(Path.Combine(msi, "products"), "{3B0C6E21-7A41-4D8E-9C2A-5E1F00000001}\t{3B0C6E21-7A41-4D8E-9C2A-5E1F00000000}\t2.0.0\tConsole 2\t/media/Console.msi\t\n");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ArpKey))
            {
                key.SetValue("DisplayName", "Obrotro Delivery Services");
                key.Flush();
            }

            Assert.Equal(0, TestEnvironment.RunSetup(msi, "/install", "DVDRoot=" + media, "INSTALLDIR=" + installDir));

            Assert.Equal(new[] { "Obrotro Delivery Services", "Obrotro Delivery Services Management Console", "Obrotro Service Runtime" }, Products(msi));
            Assert.Contains("INSTALLDIR=\"" + installDir + "\"", File.ReadAllText(Path.Combine(msi, "products")));
            Assert.Equal("Delivery Services configured", File.ReadAllText(Path.Combine(installDir, "configured.txt")).Trim());

            // The media is found again where the install registered it.
            Assert.Equal(0, TestEnvironment.RunSetup(msi, "/uninstall:DeliveryServicesRole,RuntimePrerequisite", "INSTALLDIR=" + installDir));

            Assert.Empty(Products(msi));
            Assert.False(Directory.Exists(installDir));
            // This process still holds the key it wrote, so the removal is checked where Mono keeps
            // the registry: one folder per key.
            Assert.False(Directory.Exists(Path.Combine(TestEnvironment.Registry, "LocalMachine", ArpKey.ToLowerInvariant().Replace('\\', '/'))));
        }

        private static string[] Products(string msi)
        {
            return File.ReadAllLines(Path.Combine(msi, "products")).Select(p => p.Split('\t')[3]).OrderBy(n => n).ToArray();
        }
    }
}
