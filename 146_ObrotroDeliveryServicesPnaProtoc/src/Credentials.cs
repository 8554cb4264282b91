/*
 * Converts the credential types of the three protocol schemas into one plain Credentials object.
 * Each ToCredentials copies the user name and domain and decodes the password according to its
 * encoding attribute. A password whose encoding is exactly "ctx1" goes through two codec steps and
 * is read as UTF-16. Any other encoding value leaves the password unchanged.
 */
using System.Text;

using NFuseProtocol;
using PNAgentProtocol;
using MachineControlProtocol;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// A plain holder; after conversion Password holds the decoded text.
    /// </summary>
    public class Credentials
    {
        public string Username { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
    }

    public static class CredentialsExtensions
    {
        /// <summary>
        /// The Domain and Password elements must be present, because their members are read without
        /// null checks.
        /// </summary>
        public static Credentials ToCredentials(this NFuseProtocol.TCredentials nfuseCredentials)       
        {
            return new Credentials
                {
                    Username = nfuseCredentials.UserName,
                    Domain = nfuseCredentials.Domain.Domain,
                    Password = DecodePassword(nfuseCredentials.Password.Password, nfuseCredentials.Password.encoding)
                };
        }

        public static Credentials ToCredentials(this PNAgentProtocol.TCredentials pnaCredentials)
        {
            return new Credentials
                {
                    Username = pnaCredentials.UserName,
                    Domain = pnaCredentials.Domain.Domain,
                    Password = DecodePassword(pnaCredentials.Password.Password, pnaCredentials.Password.encoding)
                };
        }

        public static Credentials ToCredentials(this MachineControlProtocol.TCredentials mcCredentials)
        {
            return new Credentials
                {
                    Username = mcCredentials.UserName,
                    Domain = mcCredentials.Domain.Domain,
                    Password = DecodePassword(mcCredentials.Password.Password, mcCredentials.Password.encoding)
                };
        }

        private static string DecodePassword(string encodedPassword, string encoding)
        {
            // The comparison is ordinal and case-sensitive, so "CTX1" is returned unchanged.
            // Equals is called on encoding itself, so the encoding must not be null.
            var password = encoding.Equals("ctx1", System.StringComparison.Ordinal)
                               ? UnscramblePassword(encodedPassword)
                               : encodedPassword;
            return password;
        }

        private static string UnscramblePassword(string password)
        {
            // Null or empty input becomes "" here, while the non-ctx1 path returns null unchanged.
            if (string.IsNullOrEmpty(password))
                return string.Empty;

            // decodeAtoP runs first and its bytes are fed to decodeXOR with a constant byte key.
            // Encoding.Unicode then reads the result as UTF-16 little-endian, two bytes per
            // character.
            byte[] decodedContent = com.obrotro.wing.util.ObrotroCodec.decodeXOR(com.obrotro.wing.util.ObrotroCodec.decodeAtoP(password), (byte)165);
            string pwd = Encoding.Unicode.GetString(decodedContent);
            return pwd;
        }
    }
}
