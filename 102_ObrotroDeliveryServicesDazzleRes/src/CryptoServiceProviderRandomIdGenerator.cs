/*
 * Produces random identifiers as uppercase hexadecimal text. GenerateId asks the random byte
 * source for size / 2 bytes, and ToHexString turns each byte into two characters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class CryptoServiceProviderRandomIdGenerator : IIdGenerator
    {
        /// <summary>
        /// Generates Id based on cyptographically strong random byte array
        /// </summary>
        public string GenerateId(int size)
        {
            const bool INCLUDE_ZEROES = false;
            // Integer division drops an odd remainder, so size 9 requests 4 bytes and yields an
            // 8-character id.
            return ToHexString(RandomNumberGenerator.GetRandomBytes(size / 2, INCLUDE_ZEROES));
        }

        [Localizable(false)]
        private static string ToHexString(IEnumerable<byte> randomBytes)
        {
            var sb = new StringBuilder();
            foreach (var b in randomBytes)
                sb.Append(b.ToString(@"X2"));
            return sb.ToString();
        }
    }
}
