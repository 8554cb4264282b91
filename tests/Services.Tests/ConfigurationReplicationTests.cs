/*
 * Hosts the configuration replication service under mono-service and drives it through its client
 * proxy, first on its own for its version, then on a two-member Cluster whose members the Members
 * script registers. Each test waits until the service's log names its opened endpoint before
 * calling that endpoint. UpdateAllServers asks the first member's service for a cluster-wide
 * update and polls until it is idle; the tests then check the second member's settings and files,
 * or the failed status.
 */
using System;
using System.IO;
using System.Threading;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Services.Tests
{
    public class ConfigurationReplicationTests
    {
        private const string Exe = "Obrotro.DeliveryServices.ConfigurationReplication.ServiceHost.exe";

        [Fact]
        public void ServiceStartsUnderMonoServiceAndAnswersItsVersion()
        {
            using (var service = new HostedService(Exe))
            {
                var endpoint = service.Endpoint("/Obrotro/ConfigurationReplication");
                // The log line names the full endpoint, so a match shows that the host opened the
                // same address that the proxy will call; on failure the message carries the whole
                // log.
                Assert.True(service.WaitForLog("ConfigurationReplication.log", "opened its endpoint at: " + endpoint), service.Log("ConfigurationReplication.log"));

                using (var proxy = Proxy(endpoint))
                {
                    // The service's answer must equal the framework version seen by the test
                    // process.
                    Assert.Equal(FrameworkControllerBase.FrameworkVersion.ToString(), proxy.GetVersion());
                }
            }
        }

        /// <summary>
        /// The cluster update that Start-DSConfigurationReplicationClusterUpdate asks of the first
        /// member's service (its client, as the cmdlet would run it on the first member): the first
        /// member's service has the second's pull the first's configuration.
        /// </summary>
        [Fact]
        public void ClusterUpdateGivesTheSecondMemberTheFirstMembersConfiguration()
        {
            using (var cluster = new Cluster())
            {
                // Both members of the cluster, as joining leaves them; the first has its own settings
                // and a feature instance with its configuration file.
                cluster.Second.Pwsh(Members);
                // The store folder lies under InstallPath, which each member's processes see as
                // their own installation, so the same path means a different folder on each
                // member.
                string store = Path.Combine(cluster.InstallPath, "store");
                string configuration = "<configuration><appSettings><add key=\"Color\" value=\"Red\" /></appSettings></configuration>";
                // The script's last line writes the new feature instance's id, which Pwsh returns
                // trimmed; the second member is later asked for that same instance's property.
                string first = cluster.First.Pwsh(Members + "Set-DSFrameworkProperty -Key Color -Value Blue\n"
                    + "$store = Add-DSBasicFeature -FeatureClassId " + Member.BasicClass + " -Folder '" + store + "'\n"
                    + "Set-DSFeatureInstanceProperty -FeatureInstanceId $store.Id -Key Color -Value Red\n"
                    + "Set-Content '" + Path.Combine(store, "web.config") + "' '" + configuration + "'\n"
                    + "$store.Id.ToString()");

                using (var primary = new HostedService(Exe, cluster.First))
                using (var secondary = new HostedService(Exe, cluster.Second))
                {
                    var endpoint = primary.Endpoint("/Obrotro/ConfigurationReplication");
                    Assert.True(primary.WaitForLog("ConfigurationReplication.log", "opened its endpoint at: " + endpoint), primary.Log("ConfigurationReplication.log"));
                    // Only the primary is called directly, so for the secondary any opened
                    // endpoint is enough.
                    Assert.True(secondary.WaitForLog("ConfigurationReplication.log", "opened its endpoint at: "), secondary.Log("ConfigurationReplication.log"));

                    var state = UpdateAllServers(cluster.First, endpoint);

                    Assert.True(state.LastUpdateStatus == UpdateStatus.Succeeded, state.LastUpdateStatus + " " + state.LastError + "\n" + primary.Log("ConfigurationReplication.log") + "\n" + secondary.Log("ConfigurationReplication.log"));
                    // Blue and Red were set only on the first member, so reading both on the
                    // second shows that the framework property and the instance property were both
                    // replicated.
                    Assert.Equal("Blue|Red", cluster.Second.Pwsh("(Get-DSFrameworkProperty -Key Color) + '|' + (Get-DSFeatureInstanceProperty -FeatureInstanceId " + first + " -Key Color)"));
                    // RealPath maps the shared install path to the second member's own folder,
                    // where the pulled web.config lands.
                    Assert.Equal(configuration, File.ReadAllText(cluster.Second.RealPath(Path.Combine(store, "web.config"))).Trim());
                }
            }
        }

        /// <summary>
        /// A member whose host name makes no address (an IPv6 address without brackets) fails the
        /// update, and the service goes on.
        /// </summary>
        [Fact]
        public void ClusterUpdateWithAMemberWithoutAnAddressFails()
        {
            using (var cluster = new Cluster())
            {
                // Only the first member is registered and hosted here; no service runs for the
                // member named fd00::2.
                cluster.First.Pwsh(Members.Replace("127.0.0.2", "fd00::2"));
                using (var primary = new HostedService(Exe, cluster.First))
                {
                    var endpoint = primary.Endpoint("/Obrotro/ConfigurationReplication");
                    Assert.True(primary.WaitForLog("ConfigurationReplication.log", "opened its endpoint at: " + endpoint), primary.Log("ConfigurationReplication.log"));

                    Assert.Equal(UpdateStatus.Failed, UpdateAllServers(cluster.First, endpoint).LastUpdateStatus);
                }
            }
        }

        /// <summary>
        /// Calls from inside the member, as the cmdlet would. The state is polled every 200 ms, up
        /// to 600 times (about two minutes), until the current status is Idle; after that limit the
        /// last state is returned whatever its status.
        /// </summary>
        private static SynchronisationState UpdateAllServers(Member member, Uri endpoint)
        {
            return member.Run(() =>
            {
                using (var proxy = Proxy(endpoint))
                {
                    proxy.StartUpdateAllServers();
                    var current = proxy.GetServiceState();
                    for (var i = 0; i < 600 && current.CurrentUpdateStatus != UpdateStatus.Idle; i++)
                    {
                        Thread.Sleep(200);
                        current = proxy.GetServiceState();
                    }
                    return current;
                }
            });
        }

        /// <summary>
        /// Both members share serverName 127 and differ in host name and thumbprint. The trailing
        /// newline lets callers append more commands.
        /// </summary>
        private static readonly string Members = "Import-Module '" + Path.Combine(Cluster.BinDirectory, "Cmdlets", "ClusterConfigurationModule.psm1") + "'\n"
            + "Add-DSClusterMember -hostName 127.0.0.1 -serverName 127 -certificateThumbprint 0123456789ABCDEF0123456789ABCDEF01234567\n"
            + "Add-DSClusterMember -hostName 127.0.0.2 -serverName 127 -certificateThumbprint 89ABCDEF0123456789ABCDEF0123456789ABCDEF\n";

        private static ConfigurationReplicationProxyWrapper Proxy(Uri endpoint)
        {
            // Each call builds a new wrapper with no authentication, and the caller's using block
            // disposes it.
            return new ConfigurationReplicationProxyWrapper(new ConfigurationReplicationClientSettingsBase { Endpoint = HostedService.ClientEndpoint(endpoint, AuthenticationMode.none, 30) });
        }
    }
}
