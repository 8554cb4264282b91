using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Runs the console program as the README does, on a copy of the example media, with the
    /// Windows Installer, registry and Windows feature stand-ins kept in a temporary folder.
    /// </summary>
    public class ConsoleProgramTests : IDisposable
    {
        private static readonly string Registry = NewFolder();
        private readonly string _folder = NewFolder();

        static ConsoleProgramTests()
        {
            // Mono keeps the local machine registry where this names, for this process and the
            // program runs alike; it must be set before this process first uses the registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void InstallRecordsBothPackagesRunsTheChecksAndUninstallRemovesThem()
        {
            // A Windows Server with .NET 3.5 and a Java 1.8 runtime, as the checks see it.
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\ProductOptions"))
            {
                key.SetValue("ProductType", "ServerNT");
                key.Flush();
            }
            // On a 64-bit system the Java check reads the 32-bit registry view.
            string java = Environment.Is64BitOperatingSystem ? @"Software\WoW6432Node\JavaSoft" : @"Software\JavaSoft";
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(java + @"\Java Runtime Environment\1.8"))
            {
                key.SetValue("JavaHome", "/usr/lib/jvm/java-8");
                key.Flush();
            }
            File.WriteAllText(Path.Combine(_folder, "features.txt"), "NET-Framework-Core\n");
            string media = CopyMedia();
            string installDir = Path.Combine(_folder, "installed");

            Assert.Equal(0, Run(Registry, "/install", "DVDRoot=" + media, "INSTALLDIR=" + installDir));

            var products = File.ReadAllLines(Path.Combine(_folder, "msi", "products"));
            Assert.Equal(new[] { "Obrotro Runtime", "Obrotro Tools" }, products.Select(p => p.Split('\t')[3]).OrderBy(n => n));
            Assert.Contains(products, p => p.Contains("INSTALLDIR=\"" + installDir + "\""));
            Assert.Equal("2.1.0", Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Obrotro\Roles\Tools", "ProductVersion", null));
            Assert.Equal("configured Runtime=1 NetFx=1 x64=" + (Environment.Is64BitOperatingSystem ? "Yes" : "No") + " JRE=Yes OnlyInstance=Yes Domain=",
                File.ReadAllText(Path.Combine(installDir, "configured.txt")).Trim());

            // The media is found again through the location the install registered.
            Assert.Equal(0, Run(Registry, "/uninstall:Runtime,Tools"));

            Assert.Empty(File.ReadAllLines(Path.Combine(_folder, "msi", "products")));
            // This process still holds the key it read above, so the removal is checked where Mono
            // keeps the registry: one folder per key.
            Assert.False(Directory.Exists(Path.Combine(Registry, "LocalMachine", "software", "obrotro", "roles", "tools")));
        }

        [Fact]
        public void BadArgumentAndMissingMediaEndWithTheirExitCodes()
        {
            string emptyRegistry = Path.Combine(_folder, "registry");
            string media = CopyMedia();

            // -1: the engine's command-line error.
            Assert.Equal(255, Run(emptyRegistry, "/install:NoSuchPackage", "DVDRoot=" + media));
            // 2 (file not found): no media at DVDRoot and none registered.
            Assert.Equal(2, Run(emptyRegistry, "/install", "DVDRoot=" + Path.Combine(_folder, "nomedia")));
            Assert.False(File.Exists(Path.Combine(_folder, "msi", "products")));
        }

        [Fact]
        public void PrerequisiteAlreadyPresentLetsTheRestOfItsGroupInstall()
        {
            string media = CopyMedia(
                "<PackageGroup Id='Suite' Default='true'><Contains>" +
                "<Prerequisite Id='Java' Type='info' Default='true'><DetectionString>[JREDetected] = \"Yes\"</DetectionString></Prerequisite>" +
                "<Package Id='Runtime' Type='msi' Source='[DVDRoot]/Packages/Runtime.msi' Default='true'><DisplayName>Obrotro Runtime</DisplayName></Package>" +
                "</Contains></PackageGroup>" +
                "<ExecuteSequence Id='Main' IsStartingSequence='yes'><InstallPackage Package='Suite' /></ExecuteSequence>");

            Assert.Equal(0, Run(Path.Combine(_folder, "registry"), "/install", "DVDRoot=" + media, "JREDetected=Yes"));
            Assert.Contains("Obrotro Runtime", File.ReadAllText(Path.Combine(_folder, "msi", "products")));
        }

        [Fact]
        public void GroupWhoseRequiredPackageIsNotSelectedFails()
        {
            // Tools is required in the group but not selected, so it is skipped.
            string media = CopyMedia(
                "<PackageGroup Id='Suite' Default='true'><Contains>" +
                "<Package Id='Runtime' Type='msi' Source='[DVDRoot]/Packages/Runtime.msi' Default='true'><DisplayName>Obrotro Runtime</DisplayName></Package>" +
                "<Package Id='Tools' Type='msi' Source='[DVDRoot]/Packages/Tools.msi'><DisplayName>Obrotro Tools</DisplayName></Package>" +
                "</Contains></PackageGroup>" +
                "<ExecuteSequence Id='Main' IsStartingSequence='yes'><InstallPackage Package='Suite' /></ExecuteSequence>");

            // -1: the group's exit code for a package it skipped.
            Assert.Equal(255, Run(Path.Combine(_folder, "registry"), "/install", "DVDRoot=" + media));
        }

        private int Run(string registry, params string[] args)
        {
            string program = ProgramFolder();
            var start = new ProcessStartInfo("mono", "Obrotro.Velbelia.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = program,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            start.EnvironmentVariables["WINDOWS_INSTALLER_ROOT"] = Path.Combine(_folder, "msi");
            start.EnvironmentVariables["WINDOWS_FEATURES"] = Path.Combine(_folder, "features.txt");
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000));
                return process.ExitCode;
            }
        }

        private string CopyMedia()
        {
            string source = Path.Combine(RepositoryRoot(), "270_ObrotroVelbelia", "media");
            string target = Path.Combine(_folder, "media");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // The post-install program keeps its execute permission.
            Process.Start("chmod", "+x \"" + Path.Combine(target, "Tools", "configure.exe") + "\"").WaitForExit();
            return target;
        }

        /// <summary>
        /// A copy of the example media whose installation configuration holds the given elements.
        /// </summary>
        private string CopyMedia(string configuration)
        {
            string media = CopyMedia();
            File.WriteAllText(Path.Combine(media, "Velbelia", "Setup.xml"),
                "<VELBELIA xmlns='http://www.obrotro.com/velbelia/velbelia-1.0'>" + configuration + "</VELBELIA>");
            return media;
        }

        private static string ProgramFolder()
        {
            // The same configuration and framework folder as this test's own output, e.g. bin/Debug/net48.
            var testOutput = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(RepositoryRoot(), "270_ObrotroVelbelia", "bin", testOutput.Parent.Name, testOutput.Name);
        }

        private static string RepositoryRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(folder.FullName, "270_ObrotroVelbelia")))
            {
                folder = folder.Parent;
            }
            return folder.FullName;
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
