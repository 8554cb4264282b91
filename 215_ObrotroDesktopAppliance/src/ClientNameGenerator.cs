using System.Security.Cryptography;
using System.Text;

namespace Obrotro.DesktopAppliance
{
    /// <summary>
    /// Makes the client name a desktop appliance keeps in its device id cookie and launches its
    /// desktop under: "WR_" and twelve random hexadecimal digits, within the 20 characters a
    /// client name may have.
    /// </summary>
    public static class ClientNameGenerator
    {
        private const string Prefix = "WR_";

        public static string CreateClientName()
        {
            var bytes = new byte[6];
            using (var generator = new RNGCryptoServiceProvider())
            {
                generator.GetBytes(bytes);
            }

            var name = new StringBuilder(Prefix, Prefix.Length + bytes.Length * 2);
            foreach (var b in bytes)
            {
                name.Append(b.ToString("X2"));
            }

            return name.ToString();
        }
    }
}
