/*
 * Maps the credential wallet's configuration section onto ICredentialWalletSettings: a required
 * endpoint element, an optional timeouts collection and an optional replication element.
 * CredentialWalletSettings copies these into a CredentialWalletSettingsBase on its first read and
 * returns that same object afterwards, so later changes to the section's properties do not reach
 * it.
 */
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Abstractions;
using Obrotro.DeliveryServices.CredentialWallet.Configuration.Interfaces;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    /// <summary>
    /// The credential wallet service's section: its endpoint, its lock timeouts and, optionally,
    /// its replication.
    /// </summary>
    public class CredentialWalletSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "endpoint";

        private const string TimeoutsPropertyName = "timeouts";

        private const string ReplicationPropertyName = "replication";

        /// <summary>
        /// Null until the first read of CredentialWalletSettings fills it.
        /// </summary>
        private ICredentialWalletSettings settings;

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual EndpointElement EndpointSettings
        {
            get { return (EndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }

        [ConfigurationProperty(TimeoutsPropertyName, IsRequired = false)]
        public virtual TimeoutElementCollection Timeouts
        {
            get { return (TimeoutElementCollection)this[TimeoutsPropertyName]; }
        }

        [ConfigurationProperty(ReplicationPropertyName, IsRequired = false)]
        public virtual ReplicationElement Replication
        {
            get { return (ReplicationElement)this[ReplicationPropertyName]; }
            set { this[ReplicationPropertyName] = value; }
        }

        public ICredentialWalletSettings CredentialWalletSettings
        {
            // Each timeout element becomes an entry keyed by its name, and the wallet looks up its
            // lock timeouts by those names; two elements with the same name make ToDictionary
            // throw.
            get
            {
                // Built once on first read and cached.
                return settings ?? (settings = new CredentialWalletSettingsBase
                                               {
                                                   Endpoint = EndpointSettings.Endpoint,
                                                   Timeouts = Timeouts.Entries().ToDictionary(timeout => timeout.Name, timeout => timeout.Value),
                                                   // An absent replication element leaves the wallet stand-alone.
                                                   ReplicationSettings = Replication.ElementInformation.IsPresent ? Replication.ReplicationSettings : null
                                               });
            }
        }
    }
}
