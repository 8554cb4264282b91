/*
 * Implements IRegistrationReplication for one remote endpoint by creating a fresh
 * RegistrationReplicationClientProxy for every operation. The proxy is built from the endpoint's
 * binding, URI and DNS identity, and gets a client certificate when the endpoint uses certificate
 * authentication. Each operation makes the call, closes the proxy on success, and in its finally
 * block aborts the proxy when it is not closed. No proxy is shared between calls, so a faulted
 * channel never affects a later operation.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Registration.Data.Replication.Client
{
    public class RegistrationReplicationProxyWrapper: IRegistrationReplication
    {
        public RegistrationReplicationProxyWrapper(IClientEndpoint clientEndpoint)
        {
            // The endpoint is required, because every operation builds its proxy from it.
            if (clientEndpoint == null)
            {
                throw new ArgumentNullException("clientEndpoint");
            }
            ClientEndpoint = clientEndpoint;
        }

        /// <summary>
        /// Set only in the constructor; subclasses can read it but not replace it.
        /// </summary>
        protected IClientEndpoint ClientEndpoint { get; private set; }
        
        /// <summary>
        /// Builds a new, unopened proxy each time it is called; callers own it and must close or
        /// abort it.
        /// </summary>
        protected RegistrationReplicationClientProxy GetClientProxy()
        {
            // The server must present a DNS identity equal to the host in ClientEndpoint.Uri.
            var registrationReplicationClientProxy = new RegistrationReplicationClientProxy(ClientEndpoint.GetBinding(), new EndpointAddress(ClientEndpoint.Uri, EndpointIdentity.CreateDnsIdentity(ClientEndpoint.Uri.Host)));
            // Only certificate mode attaches a certificate; other modes leave the proxy's default
            // credentials as they are.
            if (ClientEndpoint.AuthenticationMode == AuthenticationMode.certificate)
            {
                // A null ClientCertificate makes this throw ArgumentNullException before any
                // operation is attempted.
                SetClientCertificate(ClientEndpoint.ClientCertificate, registrationReplicationClientProxy);
            }
            return registrationReplicationClientProxy;
        }

        private static void SetClientCertificate(X509Certificate2 certificate, ClientBase<IRegistrationReplication> client)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            // Has to happen before the channel opens, because WCF makes client credentials
            // read-only once the proxy is opened.
            client.ClientCredentials.ClientCertificate.Certificate = certificate;
        }

        public void Store(RegistrationEntry registrationEntry)
        {
            // Each operation below follows the same sequence: create the proxy, call, then Close
            // inside the try block.
            var registrationReplicationClientProxy = GetClientProxy();
            try
            {
                registrationReplicationClientProxy.Store(registrationEntry);
                // Close runs only after the call succeeds, so a graceful shutdown is attempted
                // only on the success path.
                registrationReplicationClientProxy.Close();
            }
            finally
            {
                // If the call or Close threw, the proxy is not Closed, and Abort tears it down
                // without another network exchange. The original exception still propagates.
                if (registrationReplicationClientProxy.State != CommunicationState.Closed)
                {
                    registrationReplicationClientProxy.Abort();
                }
            }
        }

        public void Delete(string meshId, Guid registrationId)
        {
            // Same create, call, close, abort sequence as Store.
            var registrationReplicationClientProxy = GetClientProxy();
            try
            {
                registrationReplicationClientProxy.Delete(meshId, registrationId);
                registrationReplicationClientProxy.Close();
            }
            finally
            {
                if (registrationReplicationClientProxy.State != CommunicationState.Closed)
                {
                    registrationReplicationClientProxy.Abort();
                }
            }
        }

        public void Refresh(string meshId, Guid registrationId, DateTime expires)
        {
            // Same sequence; expires is passed to the remote node unchanged.
            var registrationReplicationClientProxy = GetClientProxy();
            try
            {
                registrationReplicationClientProxy.Refresh(meshId, registrationId, expires);
                registrationReplicationClientProxy.Close();
            }
            finally
            {
                if (registrationReplicationClientProxy.State != CommunicationState.Closed)
                {
                    registrationReplicationClientProxy.Abort();
                }
            }
        }

        public void Update(RegistrationEntry registrationEntry)
        {
            // Same sequence as Store, but calls the remote Update.
            var registrationReplicationClientProxy = GetClientProxy();
            try
            {
                registrationReplicationClientProxy.Update(registrationEntry);
                registrationReplicationClientProxy.Close();
            }
            finally
            {
                if (registrationReplicationClientProxy.State != CommunicationState.Closed)
                {
                    registrationReplicationClientProxy.Abort();
                }
            }
        }

        public IList<KeyInfo> RequestKeyInfo()
        {
            var registrationReplicationClientProxy = GetClientProxy();
            try
            {
                // The result is held until Close succeeds. If Close throws, the list is lost and
                // the exception propagates after Abort.
                var list = registrationReplicationClientProxy.RequestKeyInfo();
                registrationReplicationClientProxy.Close();
                return list;
            }
            finally
            {
                if (registrationReplicationClientProxy.State != CommunicationState.Closed)
                {
                    registrationReplicationClientProxy.Abort();
                }
            }
        }

        public IList<ReplicationMessage> ContentRequest(IList<KeyValuePair<string, Guid>> ids)
        {
            var registrationReplicationClientProxy = GetClientProxy();
            try
            {
                // Same as RequestKeyInfo: ids go out as mesh id / registration id pairs, and the
                // messages are returned only after a successful Close.
                var list = registrationReplicationClientProxy.ContentRequest(ids);
                registrationReplicationClientProxy.Close();
                return list;
            }
            finally
            {
                if (registrationReplicationClientProxy.State != CommunicationState.Closed)
                {
                    registrationReplicationClientProxy.Abort();
                }
            }
        }
    }
}
