/*
 * Holds the wallet settings as plain settable properties; the configuration section fills one of
 * these, and the wallet reads it through ICredentialWalletSettings.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration.Abstractions
{
    public class CredentialWalletSettingsBase : ICredentialWalletSettings
    {
        public IEndpoint Endpoint { get; set; }

        public IDictionary<string, TimeSpan> Timeouts { get; set; }

        public ReplicationSettings ReplicationSettings { get; set; }
    }
}
