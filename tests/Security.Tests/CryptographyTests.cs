/*
 * Exercises the HMAC, the symmetric and asymmetric ciphers and the hash comparison in the way
 * callers use them. LogoffTicketHmac loads a cryptography section into the test configuration
 * before it builds each HMAC, so every call replaces the key that the next factory reads. The
 * cipher and hash tests call the static Algorithms helpers directly. Each test first makes a round
 * trip succeed and then checks that an altered message, a wrong key or a wrong input fails in the
 * way the library reports it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The cryptography helpers as their callers use them.
    /// </summary>
    public class CryptographyTests
    {
        /// <summary>
        /// Declares the cryptography section and its handler type, so the XML loaded below can be
        /// read as that section.
        /// </summary>
        private const string Sections = "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"cryptography\" type=\"Obrotro.DeliveryServices.Security.Cryptography.Configuration.CryptographySection, Obrotro.DeliveryServices.Security\" /></sectionGroup>";

        private static Hmac LogoffTicketHmac(string key)
        {
            TestConfiguration.Load("cryptography", Sections, "<obrotro.deliveryservices><cryptography><hmac><add name=\"logoffTicket\" key=\"" + key + "\" /></hmac></cryptography></obrotro.deliveryservices>");
            // The HMAC is looked up under the name logoffTicket, which must match the name of the
            // loaded hmac entry.
            return new HmacFactory(new CryptographicSettingsConfigurationParser().CreateCryptographicSettings(), "logoffTicket").CreateHmac();
        }

        [Fact]
        public void HmacProtectedMessageVerifiesUnlessAltered()
        {
            var hmac = LogoffTicketHmac("00112233445566778899AABBCCDDEEFF");
            string signed = hmac.IntegrityProtect("user=alice;session=42");

            string original;
            Assert.True(hmac.IntegrityVerify(signed, out original));
            Assert.Equal("user=alice;session=42", original);

            // The signed text is Base64, so the test decodes it, flips the lowest bit of the last
            // byte and encodes it again, which alters the protected message by one bit.
            byte[] bytes = Convert.FromBase64String(signed);
            bytes[bytes.Length - 1] ^= 1;
            Assert.False(hmac.IntegrityVerify(Convert.ToBase64String(bytes), out original));
            // A failed check still sets the out value, and sets it to an empty string.
            Assert.Equal(string.Empty, original);
            // A factory built with a different key rejects the unaltered message, so the result
            // depends on the key as well as on the bytes.
            Assert.False(LogoffTicketHmac("FFEEDDCCBBAA99887766554433221100").IntegrityVerify(signed, out original));
        }

        [Fact]
        public void HmacKeyThatIsNotHexIsRefused()
        {
            // A key that is not hex text must be refused with a configuration error before an HMAC
            // is returned.
            Assert.Throws<ConfigurationErrorsException>(() => LogoffTicketHmac("not hex"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SymmetricCipherDecryptsWithItsKeyOnly(bool compress)
        {
            byte[] key = Algorithms.SymmetricCipher.GenerateNewKeyData();
            string encrypted = Algorithms.SymmetricCipher.EncryptString("<claims>secret</claims>", key, compress);

            // The theory runs once with compression and once without, so both forms must round
            // trip.
            Assert.Equal("<claims>secret</claims>", Algorithms.SymmetricCipher.DecryptString(encrypted, key));
            // Fixed keys: a random wrong key passes the padding check now and then.
            string fixedEncrypted = Algorithms.SymmetricCipher.EncryptString("<claims>secret</claims>", new byte[key.Length], compress);
            Assert.Null(Algorithms.SymmetricCipher.DecryptString(fixedEncrypted, Enumerable.Repeat((byte)1, key.Length).ToArray()));
            // A 4-byte key must be rejected by argument checking rather than yielding null, unlike
            // a wrong key of full length.
            Assert.Throws<ArgumentException>(() => Algorithms.SymmetricCipher.DecryptString(encrypted, new byte[4]));
        }

        [Fact]
        public void AsymmetricCipherDecryptsWithTheCertificatesPrivateKey()
        {
            var certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates", "token.pfx"), "test", X509KeyStorageFlags.Exportable);
            string encrypted = Algorithms.AsymmetricCipher.EncryptString("key material", certificate);

            Assert.Equal("key material", Algorithms.AsymmetricCipher.DecryptString(encrypted, certificate));
            // A certificate rebuilt from RawData carries only the public part, so decryption has
            // no private key and is expected to throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => Algorithms.AsymmetricCipher.DecryptString(encrypted, new X509Certificate2(certificate.RawData)));
        }

        [Fact]
        public void HashesCompareEqualOnlyForTheSameValue()
        {
            string stored = Algorithms.Hash.GetHash("password1");

            Assert.True(Hash.SecureHashEquals(Algorithms.Hash.GetHash("password1"), stored));
            // The stored hash is compared with newly computed ones, so GetHash must give the same
            // text for the same input every time.
            Assert.False(Hash.SecureHashEquals(Algorithms.Hash.GetHash("password2"), stored));
        }
    }
}
