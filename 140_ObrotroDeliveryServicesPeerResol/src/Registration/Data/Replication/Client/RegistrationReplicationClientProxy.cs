/*
 * WCF client proxy over IRegistrationReplication. Each operation forwards directly to the channel
 * with no error handling, leaving Close and Abort to the caller, as
 * RegistrationReplicationProxyWrapper does.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client
{
    public class RegistrationReplicationClientProxy : ClientBase<IRegistrationReplication>, IRegistrationReplication
    {
        /// <summary>
        /// ClientBase's parameterless constructor takes the endpoint from application
        /// configuration.
        /// </summary>
        public RegistrationReplicationClientProxy()
        {
        }

        /// <summary>
        /// Binding and address are supplied in code, so no configuration entry is needed; the
        /// wrapper uses this overload.
        /// </summary>
        public RegistrationReplicationClientProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        public void Store(RegistrationEntry registrationEntry)
        {
            Channel.Store(registrationEntry);
        }

        public void Delete(string meshId, Guid registrationId)
        {
            Channel.Delete(meshId, registrationId);
        }

        public void Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            Channel.Refresh(meshId, registrationId, expires);
        }

        public void Update(RegistrationEntry registrationEntry)
        {
            Channel.Update(registrationEntry);
        }

        /// <summary>
        /// Returns the list exactly as WCF deserialized it; no copy or filtering happens here.
        /// </summary>
        public IList<KeyInfo> RequestKeyInfo()
        {
            return Channel.RequestKeyInfo();
        }

        public IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids)
        {
            return Channel.ContentRequest(ids);
        }
    }

}
