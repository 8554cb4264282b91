namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.PeerResolvers;
    using System.ServiceModel.Security;

    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// The replicated notification manager.
    /// </summary>
    public class ReplicatedNotificationManager : ISyncNotifyReplicationService, IReplicatedNotificationManager
    {
        /// <summary>
        /// Instance context.
        /// </summary>
        private InstanceContext instanceContext;

        /// <summary>
        /// Channel factory.
        /// </summary>
        private DuplexChannelFactory<INotifyReplicationChannel> channelFactory;

        /// <summary>
        /// The endpoint that we're connecting to.
        /// </summary>
        private readonly ReplicationSettings notificationSettings;

        /// <summary>
        /// Gets or sets a value indicating whether apply replication security.
        /// </summary>
        private bool ApplyReplicationSecurity { get; set; }

        /// <summary>        
        /// Gets or sets the Replication Role.
        /// </summary>
        private Authorizer ReplicationRole { get; set; }

        /// <summary>
        /// The _mesh node object.
        /// </summary>
        private INotifyReplicationChannel meshNode;

        /// <summary>
        ///  Event signalled when changes are received.
        /// </summary>
        public event NotificationEventHandler NotificationReceived;

        /// <summary>
        /// Initializes a new instance of the ReplicatedNotificationManager class.
        /// </summary>
        /// <param name="notificationReplicationSettings">Parameters used to configure the replicated notification manager component.</param>
        public ReplicatedNotificationManager(ReplicationSettings notificationReplicationSettings)
        {
            // A null settings object is rejected up front because every later path, including
            // RaiseNotification when not replicating, reads it.
            if (notificationReplicationSettings == null)
            {
                throw new ArgumentNullException("notificationReplicationSettings");
            }

            this.notificationSettings = notificationReplicationSettings;

            // If the replication mesh endpoint has no authorization settings specified, remote replication cannot happen.
            // This occurs when notifications are intended only be received in the local process.
            if (notificationReplicationSettings.Replicate)
            {
                // Implement authentication and authorization on request messages
                // If authenticationMode == Anonymous only check that the requester is in role
                // otherwise Impersonate and check the are in role.
                this.ApplyReplicationSecurity = notificationReplicationSettings.Endpoint.AuthenticationSettings.Mode != AuthenticationMode.none;
                // An authorizer exists only when security applies, so Demand must test
                // ApplyReplicationSecurity before it looks at ReplicationRole.
                this.ReplicationRole = this.ApplyReplicationSecurity ? new Authorizer(notificationReplicationSettings.Endpoint) : null;
                if (!this.ApplyReplicationSecurity)
                {
                    SubscriptionsSynchroniserLogger.ReplicationSecurityDisabled();
                }

                // Only a replicating instance joins the mesh; a local-only instance never creates
                // a channel, so IsMeshReady stays false and RaiseNotification delivers in-process
                // instead.
                this.Start(null);
            }
        }

        /// <summary>
        /// The demand.
        /// </summary>
        /// <exception cref="SecurityAccessDeniedException">
        /// There was no replication role.
        /// </exception>
        private void Demand()
        {
            // With anonymous authentication every caller passes; the role check below runs only
            // when the endpoint demands authentication.
            if (!this.ApplyReplicationSecurity)
            {
                return;
            }

            // Security is on but no authorizer was built, so the call is refused rather than let
            // through unchecked.
            if (this.ReplicationRole == null)
            {
                SubscriptionsSynchroniserLogger.NoReplicationAuthorizer();
                throw new SecurityAccessDeniedException();
            }

            this.ReplicationRole.Demand();
        }

        /// <summary>
        /// The raise notification.
        /// </summary>
        /// <param name="notification">
        /// The notification.
        /// </param>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Proven safe")]
        public void RaiseNotification(SynchronisationNotificationEventArgs notification)
        {
            // When replicating, the notification goes only onto the mesh; it is dropped, not
            // queued, while the node is not open.
            if (this.notificationSettings.Replicate)
            {
                if (this.IsMeshReady)
                {
                    this.meshNode.NotifySynchronisationStateChange(notification);
                }
                else
                {
                    if (SubscriptionsSynchroniserTracer.Tracer.TraceVerbose)
                    {
                        SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Notify] Mesh node is not ready, notification not sent.");
                    }
                }
            }
            else
            {
                // Local-only mode calls the receiving handler directly, so the same Demand and
                // same-server filter apply as for mesh traffic.
                this.NotifySynchronisationStateChange(notification);
            }
        }

        /// <summary>
        /// The notify synchronisation state change.
        /// </summary>
        /// <param name="notification">
        /// The notification.
        /// </param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assumed secure")]
        public void NotifySynchronisationStateChange(SynchronisationNotificationEventArgs notification)
        {
            // Demand runs before the handler check so an unauthorised caller is refused even when
            // nobody is subscribed.
            this.Demand();

            // The delegate is copied first so an unsubscribe on another thread between the null
            // test and the call cannot cause a null reference.
            var handler = this.NotificationReceived;
            if (handler != null)
            {
                // Notifications carrying this server's own host name are skipped, since a mesh
                // broadcast also reaches the sender. A null notification throws here, and only
                // when a handler is attached.
                if (!ServerInfo.LocalServer.Hostname.Equals(notification.ServerName))
                {
                    handler(this, notification);
                }
            }
        }

        /// <summary>
        /// Start sharing replicated notifications on the mesh network.
        /// </summary>
        /// <param name="unused">
        /// The unused.
        /// </param>
        public void Start(object unused)
        {
            // Start does nothing if a node already exists, so calling it twice does not open a
            // second channel; Restart must Stop first.
            if (this.meshNode == null)
            {
                this.channelFactory = this.CreateChannelFactory();

                try
                {
                    this.meshNode = this.channelFactory.CreateChannel();
                }
                catch (InvalidOperationException invalidOperationException)
                {
                    // Stop is called so a half-built factory is closed and a later Start begins
                    // afresh.
                    SubscriptionsSynchroniserLogger.FailedToCreateReplicationChannel(invalidOperationException);
                    this.Stop();
                    return;
                }

                // mesh events
                var meshStatus = this.meshNode.GetProperty<IOnlineStatus>();
                // Handlers are attached before Open so the first Online transition raised while
                // opening is logged.
                meshStatus.Online += OnOnline;
                meshStatus.Offline += OnOffline;
                this.meshNode.Faulted += OnFaulted;

                try
                {
                    this.meshNode.Open();

                    SubscriptionsSynchroniserLogger.ReplicationOpened(this.meshNode.LocalAddress.Uri);
                }
                catch (CommunicationException communicationException)
                {
                    SubscriptionsSynchroniserLogger.FailedToOpenMesh(communicationException);
                    // After a failed open the node and factory are released, leaving IsMeshReady
                    // false until a later Start or Restart.
                    this.Stop();
                }
            }
        }

        /// <summary>
        /// Stop sharing replicated notifications on the mesh network.
        /// </summary>
        public void Stop()
        {
            if (this.meshNode != null)
            {
                try
                {
                    this.meshNode.Close(); // Cleanup resources upon unloading
                    // If Close throws, the node is aborted and the field is still cleared so a
                    // later Start rebuilds it.
                    this.meshNode = null;
                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("[ReplicationserviceController] Replication node closed");
                }
                catch (Exception exception)
                {
                    SubscriptionsSynchroniserTracer.Tracer.WriteError("[ReplicationserviceController] Error closing Replication node: {0}", exception);
                    this.meshNode.Abort();
                    this.meshNode = null;
                }
            }

            if (this.channelFactory != null)
            {
                try
                {
                    // The factory is closed after the channel it created; its field is kept if
                    // Close throws, and Start replaces it when it rebuilds the node.
                    this.channelFactory.Close();
                    this.channelFactory = null;
                    SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("[ReplicationserviceController] Channel factory closed");
                }
                catch (Exception exception)
                {
                    SubscriptionsSynchroniserTracer.Tracer.WriteError("[ReplicationserviceController] Error closing channel factory: {0}", exception);
                }
            }
        }

        /// <summary>
        /// Restarts the object with new settings.
        /// </summary>
        public void Restart()
        {
            this.Stop();
            this.Start(null);
        }

        /// <summary>
        /// Gets a value indicating whether is mesh ready.
        /// </summary>
        public bool IsMeshReady
        {
            [SuppressMessage("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods", Justification = "Proven safe")]
            get
            {
                // Ready means created and in the Opened state; Created, Opening, Faulted or Closed
                // all count as not ready.
                return this.meshNode != null && this.meshNode.State == CommunicationState.Opened;
            }
        }

        /// <summary>
        /// Gets the duplex mesh.
        /// </summary>
        /// <returns>
        /// DuplexMesh instance.
        /// </returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Proven safe")]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Proven safe")]
        private DuplexChannelFactory<INotifyReplicationChannel> CreateChannelFactory()
        {
            // The context wraps this instance, so incoming duplex calls from peers are dispatched
            // to this object's service methods.
            this.instanceContext = new InstanceContext(this);

            // The cast fails with InvalidCastException if the configured endpoint binding is not a
            // NetPeerTcpBinding.
            var peerBinding = (NetPeerTcpBinding)this.notificationSettings.Endpoint.GetBinding();

            if (this.notificationSettings.ResolverSettings.Mode == PeerResolverMode.Custom)
            {
                // craft addresss for custom resolver
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Replication] Custom Peer Resolver end-point: {0}", this.notificationSettings.ResolverSettings.ClientEndpoint.Uri);
                peerBinding.Resolver.Mode = PeerResolverMode.Custom;
                // The custom resolver address carries a DNS identity of this machine's own host
                // name.
                peerBinding.Resolver.Custom.Address = new EndpointAddress(this.notificationSettings.ResolverSettings.ClientEndpoint.Uri, EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                peerBinding.Resolver.Custom.Binding = this.notificationSettings.ResolverSettings.ClientEndpoint.GetBinding();
            }
            else
            {
                SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Replication] PNRP Peer Resolver");
                // Any mode other than Custom falls back to PNRP, whatever value was configured.
                peerBinding.Resolver.Mode = PeerResolverMode.Pnrp;
            }

            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(@"[Replication] Replication end-point: {0}", this.notificationSettings.Endpoint.Uri);
            var channelFactory = new DuplexChannelFactory<INotifyReplicationChannel>(this.instanceContext, peerBinding, new EndpointAddress(this.notificationSettings.Endpoint.Uri));

            if (this.notificationSettings.Endpoint.AuthenticationSettings.Mode != AuthenticationMode.none)
            {
                // Message-level credentials are configured only when the binding's security mode
                // carries them in the message.
                var hasMessageSecurity = peerBinding.Security.Mode == SecurityMode.Message || peerBinding.Security.Mode == SecurityMode.TransportWithMessageCredential;
                Util.ConfigurePeerFactory(channelFactory, this.notificationSettings.Endpoint, hasMessageSecurity);
            }

            return channelFactory;
        }

        /// <summary>
        /// Logs when the node goes online.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The online status event.</param>
        public static void OnOnline(object sender, EventArgs e)
        {
            SubscriptionsSynchroniserLogger.ReplicationOnline();
        }

        /// <summary>
        /// Logs when the node goes offline.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The offline event.</param>
        public static void OnOffline(object sender, EventArgs e)
        {
            SubscriptionsSynchroniserLogger.ReplicationOffline();
        }

        /// <summary>
        /// Logs when the node gets a fault.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The fault event.</param>
        public static void OnFaulted(object sender, EventArgs e)
        {
            SubscriptionsSynchroniserLogger.ReplicationFaulted();
        }
    }
}
