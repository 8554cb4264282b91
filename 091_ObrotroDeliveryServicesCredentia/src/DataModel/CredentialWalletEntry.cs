using System;
using Obrotro.DeliveryServices.DataContainer;

namespace Obrotro.DeliveryServices.CredentialWallet.DataModel
{
    /// <summary>
    /// One stored credential: the encrypted password under a random index until it expires. The
    /// password is copied in and out and wiped when the entry is deleted or disposed.
    /// </summary>
    public class CredentialWalletEntry : SecureEntry, ICredentialWalletEntry
    {
        private byte[] encryptedPassword = new byte[0];

        public CredentialWalletEntry(TimeSpan lifetime)
            : base(lifetime)
        {
        }

        public CredentialWalletEntry(SecureEntryIndex index, DateTime expires)
            : base(index, expires)
        {
        }

        public byte[] GetEncryptedPassword()
        {
            lock (this)
            {
                return (byte[])encryptedPassword.Clone();
            }
        }

        public void SetEncryptedPassword(byte[] encryptedPassword)
        {
            if (encryptedPassword == null)
            {
                throw new ArgumentNullException("encryptedPassword");
            }

            lock (this)
            {
                this.encryptedPassword = (byte[])encryptedPassword.Clone();
            }
        }

        protected override void ClearSensitiveData()
        {
            Array.Clear(encryptedPassword, 0, encryptedPassword.Length);
        }
    }
}
