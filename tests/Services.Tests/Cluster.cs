using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;
using WebApplication.Tests;

namespace Services.Tests
{
    /// <summary>
    /// Two delivery services servers on this machine, at the loopback addresses 127.0.0.1 and
    /// 127.0.0.2, which are also their host names (their processes run in UTS namespaces of their
    /// own). Both have their installation at the same path, as two machines do: the second's
    /// processes see its own folder mounted there (their own mount namespace). The services of both
    /// listen on the same ports, since each member reaches the others at its own service's port.
    /// A throwaway code signing certificate signs the services' PowerShell modules, as installed, and
    /// is their trusted root.
    /// </summary>
    internal sealed class Cluster : IDisposable
    {
        private readonly Dictionary<int, int> ports = new Dictionary<int, int>();

        public Cluster()
        {
            Root = Path.Combine(Path.GetTempPath(), "services-cluster-" + Guid.NewGuid().ToString("N"));
            InstallPath = Path.Combine(Root, "install");
            Directory.CreateDirectory(InstallPath);
            Pwsh(null, @"
$key = [System.Security.Cryptography.RSA]::Create(2048)
$request = [System.Security.Cryptography.X509Certificates.CertificateRequest]::new('CN=Services Tests', $key, 'SHA256', [System.Security.Cryptography.RSASignaturePadding]::Pkcs1)
$usages = [System.Security.Cryptography.OidCollection]::new(); $null = $usages.Add([System.Security.Cryptography.Oid]::new('1.3.6.1.5.5.7.3.3'))
$request.CertificateExtensions.Add([System.Security.Cryptography.X509Certificates.X509EnhancedKeyUsageExtension]::new($usages, $false))
$signer = $request.CreateSelfSigned([DateTimeOffset]::Now.AddMinutes(-5), [DateTimeOffset]::Now.AddHours(2))
[IO.File]::WriteAllText('" + TrustedRoots + @"', $signer.ExportCertificatePem())
Import-Module '" + Path.Combine(BinDirectory, "Modules", "Authenticode") + @"'
$null = New-Item -ItemType Directory '" + Modules + @"'
Get-ChildItem '" + Path.Combine(BinDirectory, "Cmdlets") + @"' -Filter *.psm1 | ForEach-Object {
    $module = Copy-Item $_.FullName '" + Modules + @"' -PassThru
    $null = Set-AuthenticodeSignature $module.FullName $signer
}");

            First = new Member(this, InstallPath, "127.0.0.1");
            Second = new Member(this, Path.Combine(Root, "second"), "127.0.0.2");
        }

        public string Root { get; private set; }

        /// <summary>
        /// Where each member's processes see their installation.
        /// </summary>
        public string InstallPath { get; private set; }

        public Member First { get; private set; }

        public Member Second { get; private set; }

        /// <summary>
        /// The services' PowerShell modules, signed.
        /// </summary>
        public string Modules
        {
            get { return Path.Combine(Root, "Cmdlets"); }
        }

        public string TrustedRoots
        {
            get { return Path.Combine(Root, "trusted.pem"); }
        }

        public static string BinDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The port that a configured port stands for on every member: a free one, except the
        /// configuration replication service's, which the members reach at net.tcp's default port
        /// (its code leaves the port out of their addresses).
        /// </summary>
        public int Port(int configured)
        {
            if (configured == 808)
            {
                return configured;
            }
            int port;
            if (!ports.TryGetValue(configured, out port))
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                ports[configured] = port;
            }
            return port;
        }

        /// <summary>
        /// Runs the script in pwsh (errors stop it) on the member, with the framework's cmdlets (null:
        /// this machine, outside any member's installation) and returns what it wrote; fails the test
        /// when pwsh fails.
        /// </summary>
        public string Pwsh(Member member, string script)
        {
            string scriptFile = Path.Combine(Root, Guid.NewGuid().ToString("N") + ".ps1");
            // On a member, with the framework's cmdlets.
            File.WriteAllText(scriptFile, "$ErrorActionPreference = 'Stop'; $ProgressPreference = 'SilentlyContinue'\n"
                + (member == null ? string.Empty : "Import-Module '" + Path.Combine(BinDirectory, "Obrotro.DeliveryServices.Framework.Commands.dll") + "'\n") + script);
            string pwsh = Path.Combine(WebServer.RepositoryRoot, ".tools", "pwsh");
            string arguments = "-NoProfile -NonInteractive -File \"" + scriptFile + "\"";
            ProcessStartInfo startInfo = member == null ? new ProcessStartInfo(pwsh, arguments) : member.StartInfo(pwsh, arguments);
            startInfo.WorkingDirectory = BinDirectory;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.EnvironmentVariables["NO_COLOR"] = "1";
            using (Process process = Process.Start(startInfo))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), "pwsh did not end");
                Assert.True(process.ExitCode == 0 && error.Result.Length == 0, "pwsh failed: " + error.Result + output);
                return output.Trim();
            }
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
