/*
 * Starts the directory claim server from its own bin folder, then starts slapd on the LDAP port
 * written in the server's rewritten configuration. It asks the server for claims through the
 * delegated WCF factory. slapd is stopped in finally, and HostedService stops the service on
 * dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Client;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using WebApplication.Tests;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The directory claim server (166) from its own bin folder, reading the directory that its
    /// script serves (slapd, with the users of its LDIF) at the port of its configured root, asked
    /// through its WCF client as the authentication service asks it.
    /// </summary>
    public class DirectoryClaimServerTests
    {
        private const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";

        [Fact]
        public void KnownUserGetsTheDirectoryAttributesAndAnUnknownUserNone()
        {
            using (var service = new HostedService(Exe, bin: WebServer.Bin("166")))
            {
                var directory = Path.Combine(service.Folder, "directory");
                var port = Regex.Match(service.Configuration, @"LDAP://127\.0\.0\.1:(\d+)/").Groups[1].Value;
                // slapd starts only after the service's folder exists, because its data folder
                // lives there.
                Slapd("start \"" + directory + "\" " + port);
                try
                {
                    var endpoint = service.Endpoint("/Obrotro/DirectoryClaimFactory");
                    // The log line gives the address the server really opened, so the client waits
                    // for it before calling.
                    Assert.True(service.WaitForLog("DirectoryClaimServer.log", "opened endpoint at: (" + endpoint + ")"), service.Log("DirectoryClaimServer.log"));
                    var factory = new DelegatedDirectoryClaimFactory(new DelegatedDirectoryClaimFactorySettings
                    {
                        Endpoint = HostedService.ClientEndpoint(endpoint, AuthenticationMode.windows, 60),
                        RequiredProperties = new[] { "displayName", "mail" }
                    });

                    var alice = factory.CreateDirectoryClaim(@"EXAMPLE\alice", "issuer", "issuer");
                    Assert.Equal("alice", alice.Value);
                    Assert.Equal("Alice Example", alice.Properties["displayName"]);
                    Assert.Equal("alice@example.com", alice.Properties["mail"]);

                    // An account given as user@domain also yields its bare name. carol has no
                    // directory entry, so no properties come back.
                    var carol = factory.CreateDirectoryClaim("carol@example.com", "issuer", "issuer");
                    Assert.Equal("carol", carol.Value);
                    Assert.Empty(carol.Properties);
                }
                finally
                {
                    // Stopping in finally keeps a failed assertion from leaving slapd bound to the
                    // port.
                    Slapd("stop \"" + directory + "\"");
                }
            }
        }

        private static void Slapd(string arguments)
        {
            // The script lives in the one repository folder named 166_*. Single throws if there is
            // no such folder, or more than one.
            var script = Path.Combine(Directory.GetDirectories(WebServer.RepositoryRoot, "166_*").Single(), "directory", "slapd.sh");
            using (var process = Process.Start(new ProcessStartInfo("bash", "\"" + script + "\" " + arguments) { UseShellExecute = false }))
            {
                // The wait has no timeout. A nonzero exit fails the test, whether slapd fails to
                // start or to stop.
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
