/*
 * Keeps credential entries in a local collection and copies every local store and delete to the
 * other servers over a WCF peer mesh. Local calls change the collection first and then broadcast
 * through Send, which does nothing while the mesh channel is not open, so the wallet keeps working
 * alone. When the node comes online it broadcasts a key request tagged with its synchronisationId;
 * peers answer with their key lists, the node asks in chunks for the content it needs, and peers
 * reply with the entries. Incoming peer messages reach the explicit IReplicationService methods of
 * this same instance, and each one first passes Demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.PeerResolvers;
using System.ServiceModel.Security;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.CredentialWallet.DataModel;
using Obrotro.DeliveryServices.CredentialWallet.Helpers;
using Obrotro.DeliveryServices.DataContainer;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.BL
{
    /// <summary>
    /// A wallet whose entries are shared over a peer mesh with the wallets of the other servers:
    /// stores and deletes are sent to every peer, and when the node comes online it compares its
    /// keys with the peers' and asks for the entries it lacks.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class ReplicatedCredentialWallet : ICredentialWallet, IReplicationService, IDisposable
    {
        /// <summary>
        /// Tags this node's synchronisation round: key and content responses that carry another id
        /// are ignored, and content requests that carry this id are not answered, because they are
        /// this node's own.
        /// </summary>
        private readonly Guid synchronisationId = Guid.NewGuid();

        /// <summary>
        /// Kept so that Dispose can abort it; stays null when creating it failed.
        /// </summary>
        private DuplexChannelFactory<IReplicationChannel> channelFactory;

        /// <summary>
        /// Entries and ApplyReplicationSecurity are set before OpenMesh because creating the
        /// factory reads the security flag, and peer messages or the Online event can arrive as
        /// soon as the mesh opens and use Entries.
        /// </summary>
        public ReplicatedCredentialWallet(ICredentialWalletSettings credentialWalletSettings)
        {
            CredentialWalletSettings = credentialWalletSettings;
            // Each lock timeout is looked up in the configured dictionary by name; it is one
            // second when that name, or the whole dictionary, is missing.
            Entries = new ReplicatedCredentialWalletEntryCollection(
                GetTimeout(credentialWalletSettings.Timeouts, "addWriteLock"),
                GetTimeout(credentialWalletSettings.Timeouts, "addUpgradeableLock"),
                GetTimeout(credentialWalletSettings.Timeouts, "purgeWriteLock"),
                GetTimeout(credentialWalletSettings.Timeouts, "purgeUpgradeableLock"));

            var endpoint = credentialWalletSettings.ReplicationSettings.Endpoint;
            // Any authentication mode other than none turns on both the factory's peer security
            // settings and the Demand check on every incoming message; with none, Demand lets
            // every message through.
            ApplyReplicationSecurity = endpoint.AuthenticationSettings.Mode != AuthenticationMode.none;
            if (ApplyReplicationSecurity)
            {
                ReplicationRole = new Authorizer(endpoint);
            }
            else
            {
                WalletLogger.ReplicationSecurityDisabled();
            }

            OpenMesh();
        }

        /// <summary>
        /// The mesh channel: calls on it go to every other node.
        /// </summary>
        public interface IReplicationChannel : IReplicationService, IClientChannel
        {
        }

        public ICredentialWalletSettings CredentialWalletSettings { get; private set; }

        private ReplicatedCredentialWalletEntryCollection Entries { get; set; }

        private IReplicationChannel MeshNode { get; set; }

        private Authorizer ReplicationRole { get; set; }

        private bool ApplyReplicationSecurity { get; set; }

        #region ICredentialWallet

        public void SetSecureEntryCollectionMetrics(ISecureEntryCollectionMetrics metrics)
        {
            Entries.Metrics = metrics;
        }

        /// <summary>
        /// Creates the entry for the requested lifetime and stores it through StoreEntry; the entry
        /// is returned even when the mesh is closed and nothing was sent.
        /// </summary>
        public ICredentialWalletEntry Store(byte[] encryptedPassword, TimeSpan requestedLifetime)
        {
            var entry = new CredentialWalletEntry(requestedLifetime);
            entry.SetEncryptedPassword(encryptedPassword);
            StoreEntry(entry);
            return entry;
        }

        public void StoreEntry(ICredentialWalletEntry walletEntry)
        {
            // The local add comes first, so the entry can be retrieved here whatever happens to
            // the broadcast; only the inner index, the encrypted password and the expiry travel to
            // the peers.
            Entries.Add(walletEntry.Index, walletEntry);
            Send(node => node.Store(new Credentials
                                    {
                                        Index = walletEntry.Index.InnerIndex,
                                        EncryptedPassword = walletEntry.GetEncryptedPassword(),
                                        Expires = walletEntry.Expires
                                    }));
        }

        public ICredentialWalletEntry Retrieve(SecureEntryIndex index)
        {
            ICredentialWalletEntry entry;
            // An entry that is present but null, expired or marked deleted is treated like a
            // missing one, so the caller gets null in all of these cases.
            if (Entries.TryGetValue(index, out entry) && entry != null && !entry.Expired && !entry.Deleted)
            {
                return entry;
            }

            return null;
        }

        public void Delete(SecureEntryIndex index)
        {
            // An index that is not in the collection is neither deleted nor broadcast.
            if (!Entries.Contains(index))
            {
                return;
            }

            // Marks the entry deleted instead of removing it, then tells the peers by its inner
            // index.
            Entries[index].Delete();
            Send(node => node.Delete(index.InnerIndex));
        }

        /// <summary>
        /// Both purges act only on the local collection; nothing is sent to the peers.
        /// </summary>
        public void PurgeExpired()
        {
            Entries.PurgeExpired();
        }

        public void PurgeAll()
        {
            Entries.PurgeAll();
        }

        public int GetStoredCount()
        {
            return Entries.Count;
        }

        #endregion

        #region IReplicationService (messages from the other nodes)

        /// <summary>
        /// A single stored entry from a peer goes in as a one-message batch, the same path a
        /// content response takes.
        /// </summary>
        void IReplicationService.Store(Credentials credentials)
        {
            Demand();
            Entries.UpdateReplicatedEntries(new List<ReplicationMessage> { new ReplicationMessage { CredentialEntry = credentials } });
        }

        void IReplicationService.Delete(byte[] index)
        {
            Demand();
            // A peer's delete becomes a one-item key list marked deleted, handled like the
            // deletions in a key response.
            Entries.UpdateDelete(new List<KeyInfo> { new KeyInfo { Key = index, Deleted = true } });
        }

        void IReplicationService.RequestKeyInfo(Guid syncId)
        {
            // The reply carries this node's keys and keeps the requester's id, so only the
            // requester acts on it.
            Demand();
            Send(node => node.KeyInfoResponse(syncId, Entries.GetKeyInfo()));
        }

        void IReplicationService.KeyInfoResponse(Guid syncId, List<KeyInfo> keyInfo)
        {
            Demand();
            // Answers to another node's request are not ours to act on.
            if (syncId != synchronisationId)
            {
                return;
            }

            // The peer's deletions are applied before the keys to fetch are worked out from its
            // key list.
            Entries.UpdateDelete(keyInfo);
            var keys = Entries.GetUpdateKeys(keyInfo);
            // A chunk size of zero or below counts as one. For example, 5 keys and a chunk size of
            // 2 give requests for keys 0–1, 2–3 and 4, and only the last has finalRequest true,
            // because 4 + 2 >= 5. With no keys, no request is sent.
            var chunkSize = Math.Max(1, CredentialWalletSettings.ReplicationSettings.ChunkSize);
            for (var start = 0; start < keys.Count; start += chunkSize)
            {
                // chunk and finalRequest are declared inside the loop, so each lambda sends its
                // own values.
                var chunk = keys.Skip(start).Take(chunkSize).ToList();
                var finalRequest = start + chunkSize >= keys.Count;
                Send(node => node.ContentRequest(syncId, chunk, finalRequest));
            }
        }

        void IReplicationService.ContentRequest(Guid syncId, List<byte[]> indices, bool finalRequest)
        {
            Demand();
            // A request tagged with this node's own id is one it sent itself, so it does not
            // answer it.
            if (syncId == synchronisationId)
            {
                return;
            }

            var messages = Entries.GetReplicationMessages(indices);
            // Nothing is sent when none of the asked indices yields a message; the reply keeps the
            // requester's id and passes finalRequest on as finalResponse.
            if (messages.Count > 0)
            {
                Send(node => node.ContentResponse(syncId, messages, finalRequest));
            }
        }

        void IReplicationService.ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse)
        {
            Demand();
            if (syncId != synchronisationId)
            {
                return;
            }

            Entries.UpdateReplicatedEntries(entries);
        }

        #endregion

        #region Mesh

        private void OpenMesh()
        {
            try
            {
                // A failure to build the factory or the channel is logged and leaves MeshNode
                // null, so every later Send returns at once and the wallet runs stand-alone.
                channelFactory = CreateChannelFactory();
                MeshNode = channelFactory.CreateChannel();
            }
            catch (InvalidOperationException ex)
            {
                WalletLogger.FailedToCreateReplicationChannel(ex);
                return;
            }

            // The handlers are attached before Open, so an Online raised while opening, which
            // starts the key exchange, is not missed.
            var onlineStatus = MeshNode.GetProperty<IOnlineStatus>();
            onlineStatus.Online += OnOnline;
            onlineStatus.Offline += OnOffline;
            MeshNode.Faulted += OnFaulted;

            try
            {
                // A failed open is only logged; the channel is then not in the Opened state, and
                // Send skips it.
                MeshNode.Open();
                WalletLogger.ReplicationOpened(MeshNode.LocalAddress.Uri);
                if (!onlineStatus.IsOnline)
                {
                    WalletLogger.ReplicationOffline();
                }
            }
            catch (CommunicationException ex)
            {
                WalletLogger.FailedToOpenMesh(ex);
            }
        }

        private DuplexChannelFactory<IReplicationChannel> CreateChannelFactory()
        {
            var replicationSettings = CredentialWalletSettings.ReplicationSettings;
            // The replication endpoint's binding must be a NetPeerTcpBinding, or this cast throws.
            var binding = (NetPeerTcpBinding)replicationSettings.Endpoint.GetBinding();
            if (replicationSettings.ResolverSettings != null && replicationSettings.ResolverSettings.Mode == PeerResolverMode.Custom)
            {
                // The peer resolution service resolves the other nodes of the mesh.
                binding.Resolver.Mode = PeerResolverMode.Custom;
                // The resolver is reached at its configured client URI, with a DNS identity made
                // from this machine's host name.
                binding.Resolver.Custom.Address = new EndpointAddress(replicationSettings.ResolverSettings.ClientEndpoint.Uri, EndpointIdentity.CreateDnsIdentity(Dns.GetHostName()));
                binding.Resolver.Custom.Binding = replicationSettings.ResolverSettings.ClientEndpoint.GetBinding();
            }
            else
            {
                // Any resolver setting other than Custom, including no resolver settings at all,
                // uses PNRP.
                binding.Resolver.Mode = PeerResolverMode.Pnrp;
            }

            // The instance context wraps this object, so messages from the peers are dispatched to
            // its IReplicationService methods.
            var factory = new DuplexChannelFactory<IReplicationChannel>(new InstanceContext(this), binding, new EndpointAddress(replicationSettings.Endpoint.Uri));
            if (ApplyReplicationSecurity)
            {
                // Both Message and TransportWithMessageCredential count as message security; the
                // factory's peer settings are applied only when authentication is on.
                var hasMessageSecurity = binding.Security.Mode == SecurityMode.Message || binding.Security.Mode == SecurityMode.TransportWithMessageCredential;
                factory.ConfigurePeerFactory(replicationSettings.Endpoint, hasMessageSecurity);
            }

            return factory;
        }

        private void OnOnline(object sender, EventArgs e)
        {
            WalletLogger.ReplicationOnline();
            // Asks the peers for their keys; the answers come back as KeyInfoResponse.
            Send(node => node.RequestKeyInfo(synchronisationId));
        }

        private void OnOffline(object sender, EventArgs e)
        {
            WalletLogger.ReplicationOffline();
        }

        private void OnFaulted(object sender, EventArgs e)
        {
            WalletLogger.ReplicationFaulted();
        }

        private void Send(Action<IReplicationChannel> send)
        {
            // The property is read once, so the state check and the call use the same node.
            var node = MeshNode;
            if (node == null || node.State != CommunicationState.Opened)
            {
                return;
            }

            // Only communication failures are traced and swallowed; any other exception from the
            // call reaches the caller.
            try
            {
                send(node);
            }
            catch (CommunicationException ex)
            {
                TraceHelper.Tracer.WriteError("[ReplicatedCredentialWallet] Failed to send to the replication mesh: {0}", ex);
            }
        }

        private void Demand()
        {
            if (!ApplyReplicationSecurity)
            {
                return;
            }

            // With security on but no authorizer, the message is logged and refused with
            // SecurityAccessDeniedException.
            if (ReplicationRole == null)
            {
                WalletLogger.NoReplicationAuthorizer();
                throw new SecurityAccessDeniedException();
            }

            ReplicationRole.Demand();
        }

        #endregion

        private static TimeSpan GetTimeout(IDictionary<string, TimeSpan> timeouts, string name)
        {
            TimeSpan timeout;
            return timeouts != null && timeouts.TryGetValue(name, out timeout) ? timeout : TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Aborts the channel and the factory rather than closing them, and nulls each field, so a
        /// second Dispose does nothing and later sends find no node.
        /// </summary>
        public void Dispose()
        {
            if (MeshNode != null)
            {
                MeshNode.Abort();
                MeshNode = null;
            }

            if (channelFactory != null)
            {
                channelFactory.Abort();
                channelFactory = null;
            }

            if (Entries != null)
            {
                Entries.Dispose();
                Entries = null;
            }
        }
    }
}
