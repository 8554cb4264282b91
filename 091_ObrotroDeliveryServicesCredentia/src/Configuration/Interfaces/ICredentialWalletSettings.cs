using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces
{
    /// <summary>
    /// The settings of the credential wallet service: its endpoint, the lock timeouts of its entry
    /// collection by name, and its replication.
    /// </summary>
    public interface ICredentialWalletSettings
    {
        IEndpoint Endpoint { get; }

        IDictionary<string, TimeSpan> Timeouts { get; }

        ReplicationSettings ReplicationSettings { get; }
    }
}
