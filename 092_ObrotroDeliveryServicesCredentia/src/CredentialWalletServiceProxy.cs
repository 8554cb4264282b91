/*
 * Exposes the wallet's store, retrieve and delete operations over a WCF channel that ClientBase
 * creates. Each method passes its arguments unchanged to Channel and returns the channel's reply.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.CredentialWallet.Contract;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy
{
    public class CredentialWalletServiceProxy : ClientBase<ICredentialWalletService>
    {
        /// <summary>
        /// Leaves the binding and address for ClientBase to resolve from the application's
        /// configuration for this contract.
        /// </summary>
        public CredentialWalletServiceProxy()
        { }

        public CredentialWalletServiceProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        { }

        public virtual Credentials Store(byte[] encryptedPassword, TimeSpan suggestedLifetime)
        {
            return Channel.Store(encryptedPassword, suggestedLifetime);
        }

        public virtual Credentials Retrieve(byte[] index)
        {
            return Channel.Retrieve(index);
        }

        public virtual void Delete(byte[] index)
        {
            Channel.Delete(index);
        }
    }
}
