/*
 * Acts as a collection key whose new instances hold 32 bytes from the cryptographic random
 * generator. Equals and GetHashCode both depend only on the bytes, so equal content finds the same
 * entry.
 */
using System;
using System.Linq;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.DataContainer
{
    /// <summary>
    /// The key of a secure entry: random bytes that cannot be guessed, equal by content.
    /// </summary>
    [Serializable]
    public class SecureEntryIndex : IEquatable<SecureEntryIndex>
    {
        private const int IndexLength = 32;

        public SecureEntryIndex()
        {
            InnerIndex = new byte[IndexLength];
            using (var random = new RNGCryptoServiceProvider())
            {
                random.GetBytes(InnerIndex);
            }
        }

        public SecureEntryIndex(byte[] innerIndex)
        {
            if (innerIndex == null)
            {
                throw new ArgumentNullException("innerIndex");
            }
            // The array is stored without copying, so callers must not change it afterwards.
            InnerIndex = innerIndex;
        }

        public byte[] InnerIndex { get; private set; }

        public bool Equals(SecureEntryIndex other)
        {
            return other != null && InnerIndex.SequenceEqual(other.InnerIndex);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SecureEntryIndex);
        }

        public override int GetHashCode()
        {
            // Starts at 17 and folds each byte in as hash*31+b, wrapping on overflow; for the
            // bytes {1,2} the result is (17*31+1)*31+2 = 16370.
            return InnerIndex.Aggregate(17, (hash, b) => unchecked(hash * 31 + b));
        }
    }
}
