using System;
using System.IO;
using System.Threading;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using WebApplication.Tests;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// A second server joins the first one's cluster through the cluster services, each hosted by
    /// the service hosting program under mono-service on its member from a copy of 079's own bin:
    /// the joiner is asked on its local endpoint, as the console asks it, and talks to the
    /// authorizer's cluster endpoint.
    /// </summary>
    public class ClusterJoinTests
    {
        [Fact]
        public void JoinerIsRefusedWithAWrongPasscodeAndAuthorizedWithTheRightOne()
        {
            using (var cluster = new Cluster())
            {
                // The first server's cluster, as creating it leaves it.
                cluster.First.Pwsh("Import-Module '" + Path.Combine(Cluster.BinDirectory, "Cmdlets", "ClusterConfigurationModule.psm1") + "'\n"
                    + "Add-DSClusterMember -hostName '" + cluster.First.HostName + "' -serverName '" + cluster.First.HostName + "' -certificateThumbprint 0123456789ABCDEF0123456789ABCDEF01234567");
                using (var authorizer = new HostedService(Member.ClusterServiceExe, cluster.First, bin: WebServer.Bin("079")))
                using (var joiner = new HostedService(Member.ClusterServiceExe, cluster.Second, bin: WebServer.Bin("079")))
                {
                    Opened(authorizer);
                    Opened(joiner);
                    var authorizerLocal = Local(authorizer);
                    var joinerLocal = Local(joiner);
                    var passcode = authorizerLocal.GetPasscode().Passcode;
                    // As Start-DSClusterJoin asks on the joiner.
                    var authorizerInfo = new ServerInfo(cluster.First.HostName, cluster.First.HostName);
                    var joinerInfo = cluster.Second.Run(() => ServerInfo.LocalServer);

                    joinerLocal.StartJoinCluster(new ClusterJoinRequest(passcode + "0", authorizerInfo, joinerInfo));
                    Assert.Equal(ClusterJoinStatus.AuthPasscodeMismatch, Finished(joinerLocal).Status);

                    // The right passcode: the authorizer authorizes the joiner (it is no member yet)
                    // and gives its details, whose certificate comes from the Delivery Services
                    // certificate store, a LocalMachine store that pwsh on Linux cannot open: on
                    // Linux the join stops there.
                    joinerLocal.StartJoinCluster(new ClusterJoinRequest(passcode, authorizerInfo, joinerInfo));
                    Assert.Equal(ClusterJoinStatus.Error, Finished(joinerLocal).Status);
                    var log = authorizer.Log("ClusterService.log");
                    Assert.DoesNotContain("AuthorizationAttempt", log);
                    Assert.Contains("Exception caught in GetJoinerDetails", log);
                    Assert.Contains("Unix LocalMachine X509Store", log);
                }
            }
        }

        private static void Opened(HostedService service)
        {
            foreach (var path in new[] { "/Obrotro/ClusterService", "/Obrotro/ClusterService/Local" })
            {
                Assert.True(service.WaitForLog("ClusterService.log", "opened endpoint at: (" + service.Endpoint(path) + ")"), service.Log("ClusterService.log"));
            }
        }

        private static ClusterJoinLocalClientProxyWrapper Local(HostedService service)
        {
            return new ClusterJoinLocalClientProxyWrapper(HostedService.ClientEndpoint(service.Endpoint("/Obrotro/ClusterService/Local"), AuthenticationMode.none, 60));
        }

        /// <summary>
        /// The joiner's status once its join has ended.
        /// </summary>
        private static ClusterJoinResponse Finished(ClusterJoinLocalClientProxyWrapper joiner)
        {
            for (var i = 0; i < 600; i++)
            {
                var status = joiner.GetJoinStatus();
                if (status.Status == ClusterJoinStatus.AuthPasscodeMismatch || status.Status == ClusterJoinStatus.Error || status.Status == ClusterJoinStatus.Success)
                {
                    return status;
                }
                Thread.Sleep(200);
            }
            return joiner.GetJoinStatus();
        }
    }
}
