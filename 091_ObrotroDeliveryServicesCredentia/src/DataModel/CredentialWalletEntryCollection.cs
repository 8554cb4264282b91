using System;
using Obrotro.DeliveryServices.DataContainer;

namespace Obrotro.DeliveryServices.CredentialWallet.DataModel
{
    /// <summary>
    /// The wallet's entries by index, purged of expired entries by the collection's timer.
    /// </summary>
    public class CredentialWalletEntryCollection : SecureEntryCollection<SecureEntryIndex, ICredentialWalletEntry>
    {
        public CredentialWalletEntryCollection(
            TimeSpan addWriteLockTimeout, TimeSpan addUpgradeableLockTimeout,
            TimeSpan purgeWriteLockTimeout, TimeSpan purgeUpgradeableLockTimeout)
            : base(null, null, addWriteLockTimeout, addUpgradeableLockTimeout, purgeWriteLockTimeout, purgeUpgradeableLockTimeout)
        {
        }
    }
}
