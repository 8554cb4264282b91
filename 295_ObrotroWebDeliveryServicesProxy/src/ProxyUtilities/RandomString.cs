using System.Security.Cryptography;
using System.Text;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Unguessable values for the proxy's session secrets.
    /// </summary>
    public static class RandomString
    {
        /// <summary>
        /// 32 random bytes from the cryptographic generator, as 64 hexadecimal characters.
        /// </summary>
        public static string Create()
        {
            return Create(32);
        }

        /// <summary>
        /// byteCount random bytes from the cryptographic generator, as twice as many upper-case
        /// hexadecimal characters.
        /// </summary>
        public static string Create(int byteCount)
        {
            var bytes = new byte[byteCount];
            using (var generator = new RNGCryptoServiceProvider())
            {
                generator.GetBytes(bytes);
            }

            var text = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                text.Append(b.ToString("X2"));
            }

            return text.ToString();
        }
    }
}
