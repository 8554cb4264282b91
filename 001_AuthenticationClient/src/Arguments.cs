/*
 * Turns command-line switches of the form "-x:value" into one settings object that picks explicit
 * or Kerberos authentication and holds the user, password, realm and certificate path. Parse scans
 * the whole argument array once per switch. For each switch it takes the first argument that
 * starts with that prefix, ignoring case, and keeps the text after the colon. IsValid is called on
 * the result afterwards to decide whether enough was supplied for the chosen mode, and it touches
 * the file system to check the certificate path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace AuthenticationClient
{
    /// <summary>
    /// Chosen by the -a: switch; explicitAuthentication is the fallback whenever that switch is
    /// missing or names anything other than Kerberos.
    /// </summary>
    public enum AuthenticationType
    {
        explicitAuthentication,
        kerberos
    }

    public class Arguments
    {
        public AuthenticationType AuthenticationType { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string ClientRealm { get; set; }
        public string CertificatePath { get; set; }

        /// <summary>
        /// Each prefix includes its colon, so the value is everything from the fourth character on;
        /// for example "-u:admin" yields "admin".
        /// </summary>
        private const string AuthenticationTypeSwitch = @"-a:";
        private const string UserSwitch = @"-u:";
        private const string PasswordSwitch = @"-p:";
        private const string ClientRealmSwitch = @"-r:";
        private const string CertificatePathSwitch = @"-c:";
        /// <summary>
        /// Compared ignoring case, so "-a:kerberos" and "-a:KERBEROS" both select Kerberos.
        /// </summary>
        private const string KerberosAuthenticationType = "Kerberos";

        public bool IsValid()
        {
            // The OR short-circuits, so the certificate file is only checked for existence when no
            // user name was given.
            if (AuthenticationType == AuthenticationType.kerberos)
            {
                // Either username or certificate path must be specified for Kerberos authentication
                return   !string.IsNullOrEmpty(User) ||
                        (!string.IsNullOrEmpty(CertificatePath) && File.Exists(CertificatePath));
            }

            // An empty password passes this check when set directly, but Parse never produces one,
            // because a bare "-p:" yields null.
            return (!string.IsNullOrEmpty(User) && !(Password == null));
        }

        [Localizable(false)]
        public static Arguments Parse(string[] args)
        {
            // An empty array throws instead of producing an all-null object, so no defaults are
            // ever built from missing input.
            if (args == null || args.Length == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(args));
            }

            // The initializers do not depend on each other, since each getter rescans args on its
            // own.
            var arguments = new Arguments
            {
                AuthenticationType = GetAuthenticationType(args),
                User = GetUser(args),
                Password = GetPassword(args),
                CertificatePath = GetCertificatePath(args),
                ClientRealm = GetRealm(args)
            };

            return arguments;
        }

        private static AuthenticationType GetAuthenticationType(IEnumerable<string> args)
        {
            // Only the first match counts, so in "-a:x -a:kerberos" the second switch is ignored
            // and the mode stays explicit.
            string argument = args.FirstOrDefault(arg => arg.StartsWith(AuthenticationTypeSwitch, StringComparison.OrdinalIgnoreCase));

            // A bare "-a:" is exactly the prefix length, so it also falls through to explicit.
            if (argument != null && argument.Length > AuthenticationTypeSwitch.Length)
            {
                string authenticationType = argument.Substring(AuthenticationTypeSwitch.Length);

                if (KerberosAuthenticationType.Equals(authenticationType, StringComparison.OrdinalIgnoreCase))
                {
                    return AuthenticationType.kerberos;
                }
            }

            return AuthenticationType.explicitAuthentication;
        }

        private static string GetUser(IEnumerable<string> args)
        {
            string argument = args.FirstOrDefault(arg => arg.StartsWith(UserSwitch, StringComparison.OrdinalIgnoreCase));

            // Returns null both when the switch is absent and when it has no value, never an empty
            // string.
            return (argument != null && argument.Length > UserSwitch.Length)
                ? argument.Substring(UserSwitch.Length)
                : null;
        }

        private static string GetPassword(IEnumerable<string> args)
        {
            string argument = args.FirstOrDefault(arg => arg.StartsWith(PasswordSwitch, StringComparison.OrdinalIgnoreCase));

            return (argument != null && argument.Length > PasswordSwitch.Length)
                ? argument.Substring(PasswordSwitch.Length)
                : null;
        }

        private static string GetCertificatePath(IEnumerable<string> args)
        {
            string argument = args.FirstOrDefault(arg => arg.StartsWith(CertificatePathSwitch, StringComparison.OrdinalIgnoreCase));

            return (argument != null && argument.Length > CertificatePathSwitch.Length)
                ? argument.Substring(CertificatePathSwitch.Length)
                : null;
        }

        private static string GetRealm(IEnumerable<string> args)
        {
            // The realm is optional and is only passed along in the Kerberos user-name path.
            string argument = args.FirstOrDefault(arg => arg.StartsWith(ClientRealmSwitch, StringComparison.OrdinalIgnoreCase));

            return (argument != null && argument.Length > ClientRealmSwitch.Length)
                ? argument.Substring(ClientRealmSwitch.Length)
                : null;
        }
    }
}
