using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Xunit;

namespace AdminExtensions.Tests
{
    /// <summary>
    /// The join server group dialog's controller over a local join service that answers here.
    /// </summary>
    public class ClusterJoinTests
    {
        [Fact]
        public void AStatusQueryThatFailsWhileAwaitingApprovalEndsTheJoinInError()
        {
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance((IClusterConfigurationBL)new JoinService(typeof(IClusterConfigurationBL)).GetTransparentProxy());
            IoC.RegisterInstance((IConfigurationReplicationBL)new JoinService(typeof(IConfigurationReplicationBL)).GetTransparentProxy());
            // The dialog unbuilt and already busy: its constructor and the controller would otherwise set the
            // Windows Forms wait cursor, which needs an X display under Mono.
            var dialog = (JoinClusterViewModel)FormatterServices.GetUninitializedObject(typeof(JoinClusterViewModel));
            typeof(DialogViewModelBase).GetField("busy", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, true);
            var controller = new ClusterJoinController { ViewModel = dialog };

            controller.DoJoinCluster("server1.example.test", "ABCD1234");

            Assert.Equal(ClusterJoinStatus.Error, controller.JoinResponse.Status);
        }

        /// <summary>
        /// The join service started and the join initiated; the status query fails.
        /// </summary>
        private sealed class JoinService : RealProxy
        {
            public JoinService(Type type) : base(type)
            {
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                switch (call.MethodName)
                {
                    case "StartJoinService":
                        return new ReturnMessage(true, null, 0, call.LogicalCallContext, call);
                    case "InitiateClusterJoin":
                        return new ReturnMessage(new ClusterResponse { Status = ClusterJoinStatus.JoinerJoinInitiated }, null, 0, call.LogicalCallContext, call);
                    case "GetLocalJoinServiceStatus":
                        return new ReturnMessage(new InvalidOperationException("The join service did not answer."), call);
                    default:
                        return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
            }
        }
    }
}
