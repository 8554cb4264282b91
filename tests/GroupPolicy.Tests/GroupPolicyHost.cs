using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GroupPolicy.Tests
{
    /// <summary>
    /// A temporary folder that holds the policy files, the templates (under HOME) and the registry
    /// stand-in, and runs PowerShell 7 with the group policy provider imported from its own output
    /// folder.
    /// </summary>
    public sealed class GroupPolicyHost : IDisposable
    {
        public GroupPolicyHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "gp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
        }

        public string Root { get; private set; }

        /// <summary>
        /// Runs the script after Import-Module of the provider (errors stop it) and returns what it
        /// wrote; fails the test when pwsh fails.
        /// </summary>
        public string Pwsh(string script)
        {
            string scriptFile = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(scriptFile, "$ErrorActionPreference = 'Stop'; $ProgressPreference = 'SilentlyContinue'\n"
                + "Import-Module ./Obrotro.GroupPolicy.PowerShellProvider.dll\n" + script);
            var startInfo = new ProcessStartInfo(Path.Combine(RepositoryRoot, ".tools", "pwsh"))
            {
                Arguments = "-NoProfile -NonInteractive -File \"" + scriptFile + "\"",
                WorkingDirectory = ProviderDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["HOME"] = Root;
            startInfo.EnvironmentVariables["WINDOWS_REGISTRY_ROOT"] = Path.Combine(Root, "registry");
            startInfo.EnvironmentVariables["NO_COLOR"] = "1";
            // The farm's policy service: the broker snap-in stand-in keeps each farm's policies
            // under Root/farm; it and the snap-in cmdlets' stand-in come in by module autoloading.
            startInfo.EnvironmentVariables["BROKER_POLICY_ROOT"] = Path.Combine(Root, "farm");
            startInfo.EnvironmentVariables["PSModulePath"] = Path.Combine(RepositoryRoot, "stubs");

            using (Process pwsh = Process.Start(startInfo))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                string output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000), "pwsh did not end");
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

        /// <summary>
        /// The provider's output folder, built in the same configuration as the tests.
        /// </summary>
        private static string ProviderDirectory
        {
            get
            {
                string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
                return Path.Combine(RepositoryRoot, "276_ObrotroGroupPolicyPowerShellProv", "bin", configuration, "net48");
            }
        }

        private static string RepositoryRoot
        {
            get
            {
                var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (directory != null && !File.Exists(Path.Combine(directory.FullName, ".tools", "pwsh")))
                {
                    directory = directory.Parent;
                }

                Assert.True(directory != null, "no .tools/pwsh above " + AppDomain.CurrentDomain.BaseDirectory);
                return directory.FullName;
            }
        }
    }
}
