using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace AdminConsole.Tests
{
    /// <summary>
    /// The admin console's assemblies and modules in a temporary folder, with a framework
    /// installation beside them (registry, IIS and Windows feature stand-ins keep their state
    /// there). Pwsh runs a script that drives the business-logic classes through the command
    /// runner, after signing the console's modules with a throwaway code signing certificate that
    /// is trusted for the run only.
    /// </summary>
    public sealed class ConsoleHost : IDisposable
    {
        public ConsoleHost()
        {
            Root = Path.Combine(Path.GetTempPath(), "console-" + Guid.NewGuid().ToString("N"));
            Console = Path.Combine(Root, "console");
            Directory.CreateDirectory(Path.Combine(Console, "Cmdlets"));
            // The console as 033's bin ships it, then what the tests bring beside it: their own
            // assembly, the plug-ins under test and the framework's installation.
            foreach (string bin in new[] { ConsoleBin, BinDirectory })
            {
                foreach (string file in Directory.GetFiles(bin).Concat(Directory.GetFiles(Path.Combine(bin, "Cmdlets"))))
                {
                    string target = Path.Combine(Console, file.Substring(bin.Length + 1));
                    if (!File.Exists(target))
                    {
                        File.Copy(file, target);
                    }
                }
            }
            InstallFramework();
        }

        public string Root { get; private set; }

        public string Console { get; private set; }

        public string Registry
        {
            get { return Path.Combine(Root, "registry"); }
        }

        /// <summary>
        /// Runs the script with $factory (a CommandRunnerFactory on the console's folder) and
        /// returns what it wrote; errors stop it and fail the test.
        /// </summary>
        public string Pwsh(string script)
        {
            string scriptFile = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(scriptFile, Prologue + script + Epilogue);
            var startInfo = new ProcessStartInfo(PwshPath)
            {
                Arguments = "-NoProfile -NonInteractive -File \"" + scriptFile + "\"",
                WorkingDirectory = Console,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["WINDOWS_REGISTRY_ROOT"] = Registry;
            startInfo.EnvironmentVariables["IIS_ROOT"] = Path.Combine(Root, "iis");
            startInfo.EnvironmentVariables["WINDOWS_FEATURES"] = Path.Combine(Root, "features.txt");
            startInfo.EnvironmentVariables["CONSOLE_FOLDER"] = Console;
            // The Authenticode stand-in and the ServerManager stand-in come in by module autoloading.
            startInfo.EnvironmentVariables["PSModulePath"] = Path.Combine(RepositoryRoot, "stubs") + Path.PathSeparator
                + Path.Combine(RepositoryRoot, "stubs", "System.Management.Automation", "Modules");
            startInfo.EnvironmentVariables["NO_COLOR"] = "1";

            using (Process pwsh = Process.Start(startInfo))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                string output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000), "pwsh did not end");
                Assert.True(pwsh.ExitCode == 0 && error.Result.Length == 0, "pwsh failed: " + error.Result + output);
                return output.Trim();
            }
        }

        /// <summary>
        /// Runs the script (then signs the console's modules and trusts the signer), and runs the job
        /// on a T in an application domain of its own based at the installed console's folder (so
        /// that the console's statics start afresh), with the environment of an installed console:
        /// the hosting stand-in's modules, the trusted signer, registry, event log and pwsh.
        /// </summary>
        public string OpenConsole<T>(string script, Func<T, string> job) where T : MarshalByRefObject
        {
            string signer = Pwsh(script + @"
[Convert]::ToBase64String($trusted.RawData)");
            string trusted = Path.Combine(Root, "trusted.pem");
            File.WriteAllText(trusted, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(Convert.FromBase64String(signer), Base64FormattingOptions.InsertLineBreaks)
                + "\n-----END CERTIFICATE-----\n");
            string modules = Path.Combine(ConsoleBin, "Modules");
            foreach (string file in Directory.GetFiles(modules, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Console, "Modules", file.Substring(modules.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            string eventLog = Path.Combine(Root, "eventlog");
            Directory.CreateDirectory(Path.Combine(eventLog, "Application", "Obrotro Delivery Services Admin"));

            // The signer is a trusted root of the machine for the runspace's pwsh, as installed.
            string[] variables = { "SSL_CERT_FILE", "WINDOWS_REGISTRY_ROOT", "MONO_REGISTRY_PATH", "MONO_EVENTLOG_TYPE", "PWSH" };
            string[] values = { trusted, Registry, Path.Combine(Root, "mono-registry"), "local:" + eventLog, PwshPath };
            string[] saved = variables.Select(Environment.GetEnvironmentVariable).ToArray();
            AppDomain domain = AppDomain.CreateDomain("console", null, new AppDomainSetup { ApplicationBase = Console });
            try
            {
                for (int i = 0; i < variables.Length; i++)
                {
                    Environment.SetEnvironmentVariable(variables[i], values[i]);
                }
                var console = (T)domain.CreateInstanceFromAndUnwrap(
                    Path.Combine(Console, Path.GetFileName(typeof(T).Assembly.Location)), typeof(T).FullName);
                return job(console);
            }
            finally
            {
                AppDomain.Unload(domain);
                for (int i = 0; i < variables.Length; i++)
                {
                    Environment.SetEnvironmentVariable(variables[i], saved[i]);
                }
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
        }

        private const string Prologue = @"$ErrorActionPreference = 'Stop'; $ProgressPreference = 'SilentlyContinue'
$key = [System.Security.Cryptography.RSA]::Create(2048)
$request = [System.Security.Cryptography.X509Certificates.CertificateRequest]::new('CN=Admin Console Tests', $key, 'SHA256', [System.Security.Cryptography.RSASignaturePadding]::Pkcs1)
$usages = [System.Security.Cryptography.OidCollection]::new(); $null = $usages.Add([System.Security.Cryptography.Oid]::new('1.3.6.1.5.5.7.3.3'))
$request.CertificateExtensions.Add([System.Security.Cryptography.X509Certificates.X509EnhancedKeyUsageExtension]::new($usages, $false))
$signer = $request.CreateSelfSigned([DateTimeOffset]::Now.AddMinutes(-5), [DateTimeOffset]::Now.AddHours(1))
Get-ChildItem ""$env:CONSOLE_FOLDER/Cmdlets/*.psm1"" | ForEach-Object { $null = Set-AuthenticodeSignature $_.FullName $signer }
$trusted = [System.Security.Cryptography.X509Certificates.X509Certificate2]::new($signer.Export('Cert'))
$roots = [System.Security.Cryptography.X509Certificates.X509Store]::new('Root', 'CurrentUser'); $roots.Open('ReadWrite'); $roots.Add($trusted)
try {
Add-Type -Path ""$env:CONSOLE_FOLDER/Obrotro.DeliveryServices.PowerShell.Command.Runner.dll""
Add-Type -Path ""$env:CONSOLE_FOLDER/Obrotro.DeliveryServices.Admin.Framework.PowerShell.dll""
Add-Type -Path ""$env:CONSOLE_FOLDER/Obrotro.DeliveryServices.Admin.Utils.PowerShell.dll""
$factory = [Obrotro.DeliveryServices.PowerShell.Command.Runner.CommandRunnerFactory]::new()
$factory.Folder = $env:CONSOLE_FOLDER
";

        private const string Epilogue = @"
} finally { $roots.Remove($trusted); $roots.Close() }
";

        private void InstallFramework()
        {
            string platformKey = Path.Combine(Registry, "SOFTWARE", "Obrotro", "DeliveryServices");
            Directory.CreateDirectory(Path.Combine(platformKey, "FrameworkControllerData"));
            File.WriteAllText(Path.Combine(platformKey, "InstallDir"), Path.Combine(Root, "install"));
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerType"), "Obrotro.DeliveryServices.Framework.FileBased.FrameworkController");
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerAssemblyPath"), Path.Combine(Console, "Obrotro.DeliveryServices.Framework.FileBased.dll"));
            File.WriteAllText(Path.Combine(platformKey, "FrameworkControllerData", "DirectoryPath"), Path.Combine(Root, "repository"));
            File.WriteAllText(Path.Combine(platformKey, "IISAssemblyPath"), Path.Combine(Console, "Obrotro.DeliveryServices.Web.IIS8.dll"));
            File.WriteAllText(Path.Combine(platformKey, "IISManagerType"), "Obrotro.DeliveryServices.Web.IIS8.Impl.WebManager8");
        }

        private static string BinDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        private static string ConsoleBin
        {
            get { return Path.Combine(RepositoryRoot, "033_ObrotroDeliveryServicesAdminSnap", "bin", new DirectoryInfo(BinDirectory).Parent.Name, "net48"); }
        }

        private static string PwshPath
        {
            get { return Path.Combine(RepositoryRoot, ".tools", "pwsh"); }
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
    }
}
