/*
 * Holds a serializable credential whose encrypted password is copied on every get and set, so no
 * caller shares the stored array. Dispose or the finalizer zeroes that array in place.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.CredentialWallet.Contract
{
    [DataContract]
    public class Credentials : IDisposable
    {
        [DataMember]
        public byte[] Index { get; set; }

        [DataMember]
        public byte[] EncryptedPassword
        {
            get
            {
                // clone password and return
                byte[] PasswordCopy = new byte[encryptedPassword.Length];
                // Mutating the returned copy never changes the stored bytes.
                System.Array.Copy(encryptedPassword, PasswordCopy, encryptedPassword.Length);
                return PasswordCopy;
            }
            set
            {
                // null is not allowed
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // clone password and set
                encryptedPassword = new byte[value.Length];
                // Later changes to the caller's array therefore do not reach this object.
                System.Array.Copy(value, encryptedPassword, value.Length);
            }
        }

        [DataMember]
        public DateTime Expires { get; set; }

        ~Credentials() 
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs on both the Dispose and finalizer paths; repeated calls just zero the array
            // again.
            ClearSensitiveData();
        }

        private void ClearSensitiveData()
        {
            // clear user password
            if (encryptedPassword != null)
            {
                System.Array.Clear(encryptedPassword, 0, encryptedPassword.Length);
            }
        }

        /// <summary>
        /// Starts empty, so reading before any set yields a zero-length array.
        /// </summary>
        private byte[] encryptedPassword = new byte[0];
    }
}
