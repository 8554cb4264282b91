using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// A delivery services installation in a temporary folder: the registry, local group, firewall,
    /// netsh and IIS stand-ins keep their state under it, and pwsh runs the framework cmdlets there.
    /// </summary>
    public sealed class FrameworkHost : IDisposable
    {
        public const string ModuleName = "Obrotro.DeliveryServices.Framework.Commands.dll";

        /// <summary>
        /// Mono keeps the registry in files, in the folder MONO_REGISTRY_PATH names when the process
        /// first opens it: the in-process tests get one of their own beside them, emptied at start.
        /// </summary>
        static FrameworkHost()
        {
            string monoRegistry = Path.Combine(BinDirectory, "mono-registry");
            if (Directory.Exists(monoRegistry))
            {
                Directory.Delete(monoRegistry, true);
            }
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", monoRegistry);
        }

        public FrameworkHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "ds-" + Guid.NewGuid().ToString("N"));
            string platformKey = Path.Combine(Root, "registry", "SOFTWARE", "Obrotro", "DeliveryServices");
            Directory.CreateDirectory(Path.Combine(platformKey, "FrameworkControllerData"));
            File.WriteAllText(Path.Combine(platformKey, "InstallDir"), Path.Combine(Root, "install"));
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerType"), "Obrotro.DeliveryServices.Framework.FileBased.FrameworkController");
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerAssemblyPath"), Path.Combine(BinDirectory, "Obrotro.DeliveryServices.Framework.FileBased.dll"));
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerData", "DirectoryPath"), Path.Combine(Root, "repository"));
        }

        public string Root { get; private set; }

        public static string BinDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// Runs the script in pwsh after Import-Module of the framework cmdlets (errors stop it) and
        /// returns what it wrote; fails the test when pwsh fails.
        /// </summary>
        public string Pwsh(string script)
        {
            string scriptFile = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(scriptFile, "$ErrorActionPreference = 'Stop'; $ProgressPreference = 'SilentlyContinue'\n"
                + "Import-Module ./" + ModuleName + "\n" + script);
            var startInfo = new ProcessStartInfo(PwshPath)
            {
                Arguments = "-NoProfile -NonInteractive -File \"" + scriptFile + "\"",
                WorkingDirectory = BinDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["WINDOWS_REGISTRY_ROOT"] = Path.Combine(Root, "registry");
            startInfo.EnvironmentVariables["LOCAL_GROUPS_ROOT"] = Path.Combine(Root, "groups");
            startInfo.EnvironmentVariables["WINDOWS_FIREWALL_ROOT"] = Path.Combine(Root, "firewall");
            startInfo.EnvironmentVariables["NETSH_ROOT"] = Path.Combine(Root, "netsh");
            startInfo.EnvironmentVariables["PATH"] = Path.Combine(RepositoryRoot, "stubs", "netsh") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            startInfo.EnvironmentVariables["NO_COLOR"] = "1";

            using (Process pwsh = Process.Start(startInfo))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                string output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(60000), "pwsh did not end");
                Assert.True(pwsh.ExitCode == 0 && error.Result.Length == 0, "pwsh failed: " + error.Result + output);
                return output;
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        private static string RepositoryRoot
        {
            get
            {
                var directory = new DirectoryInfo(BinDirectory);
                while (directory != null && !File.Exists(Path.Combine(directory.FullName, ".tools", "pwsh")))
                {
                    directory = directory.Parent;
                }
                Assert.True(directory != null, "no .tools/pwsh above " + BinDirectory);
                return directory.FullName;
            }
        }

        private static string PwshPath
        {
            get { return Path.Combine(RepositoryRoot, ".tools", "pwsh"); }
        }
    }
}
