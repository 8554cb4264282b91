/*
 * Command-line entry point that parses the switches, prints usage and stops if validation fails,
 * and otherwise makes one delegated authentication attempt and prints the resulting status. Both
 * modes build their authenticator from settings made by a settings-parser object that receives
 * nothing from the command line. The arguments supply only the credentials. In Kerberos mode a
 * user name and realm take priority, and a certificate loaded from the given path is the fallback.
 */
using System;
using System.Security.Cryptography.X509Certificates;

using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Client;
using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Security.Authentication;

namespace AuthenticationClient
{
	public class Program
	{
		public static void Main(string[] args)
		{
            // Parse throws ArgumentOutOfRangeException when no arguments are given, so usage is
            // printed only for input that is non-empty but insufficient.
            Arguments arguments = Arguments.Parse(args);

            if (!arguments.IsValid())
            {
                DisplayUsage();
                return;
            }

            // The enum has two members, so anything other than explicit means Kerberos.
            AuthenticationResult result = (arguments.AuthenticationType == AuthenticationType.explicitAuthentication)
                ? PerformExplicitAuthentication(arguments)
                : PerformKerberosAuthentication(arguments);

            Console.WriteLine("Authentication attempt resulted in: {0}", result.AuthenticationStatus);
        }

        /// <summary>
        /// Reads credentials by position rather than by switch: args[0] is the identity and args[1]
        /// the password, and fewer than two prints usage and returns null.
        /// </summary>
        private static UserInfo ProcessArgs(string[] args)
        {
            if (args == null || args.Length < 2)
            {
                DisplayUsage();
                return null;
            }

            UserInfo userInfo = new UserInfo
            {
                UserIdentity = args[0],
                Password = args[1],
            };
            return userInfo;
        }

        private static void DisplayUsage()
        {
            Console.WriteLine(@"Usage: AuthenticationClient -a:explict|kerberos -p:Explict Password -u:username -c:certificate file path -r:user realm");
        }
        
        private static AuthenticationResult PerformExplicitAuthentication(Arguments arguments)
        {
            DelegatedExplicitAuthenticationClientSettingsParser explicitParser =
				new DelegatedExplicitAuthenticationClientSettingsParser();
			DelegatedExplicitAuthenticator authenticator =
				new DelegatedExplicitAuthenticator(explicitParser.CreateDelegatedAuthenticationClientSettings());

            UserInfo userInfo = new UserInfo {UserIdentity = arguments.User, Password = arguments.Password};
            return authenticator.Authenticate(userInfo, true);
        }
            
        private static AuthenticationResult PerformKerberosAuthentication(Arguments arguments)
        {
            DelegatedKerberosAuthenticationClientSettingsParser parser =
                  new DelegatedKerberosAuthenticationClientSettingsParser();
            DelegatedKerberosAuthenticator authenticator =
                new DelegatedKerberosAuthenticator(parser.CreateDelegatedAuthenticationClientSettings());

            // A user name wins even when -c: is also given; the realm may be null if -r: was
            // omitted.
            if (!string.IsNullOrEmpty(arguments.User))
            {
                return authenticator.Authenticate(arguments.User, arguments.ClientRealm);
            }

            // Reached only with an empty user, in which case IsValid has already required this
            // path to name an existing file.
            X509Certificate2 certificate = new X509Certificate2(arguments.CertificatePath);
            return authenticator.Authenticate(certificate, null);
        }
    }
}
