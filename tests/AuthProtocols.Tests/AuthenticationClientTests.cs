using System;
using System.IO;
using Obrotro.DeliveryServices.Security.Authentication;
using Xunit;

namespace AuthProtocols.Tests
{
    /// <summary>
    /// 001 AuthenticationClient against the delegated explicit (111/112) and Kerberos (135)
    /// servers, each hosted by the service hosting exe as its part ships it.
    /// </summary>
    public class AuthenticationClientTests
    {
        private const string Client = "AuthenticationClient.exe";

        [Fact]
        public void ExplicitServerAuthenticatesTheUserAndRefusesAWrongPassword()
        {
            // Part 112 is the delegated explicit server; its log is polled until the endpoint
            // opens.
            using (var server = new DelegatedServer("112", "DelegatedExplicitAuthentication.log"))
            {
                // The arguments pass through a shell-like split: the backslash is escaped.
                Assert.Equal(AuthenticationStatus.Success, RunClient(server, @"-a:explicit -u:EXAMPLE\\alice -p:Secret1"));
                // The user principal name form with a wrong password is answered with
                // BadUsernameOrPassword, not an error.
                Assert.Equal(AuthenticationStatus.BadUsernameOrPassword, RunClient(server, @"-a:explicit -u:alice@example.com -p:wrong"));
                // The server logs each attempt with its result; this checks the successful one
                // reached it.
                Assert.Contains("resulting in: Success", server.Log("DelegatedExplicitAuthentication.log"));
            }
        }

        [Fact]
        public void KerberosServerAuthenticatesAUserOrCertificateAndRefusesADisabledAccount()
        {
            using (var server = new DelegatedServer("135", "DelegatedKerberosAuthentication.log"))
            {
                var certificate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Certificates", "alice.cer");
                Assert.Equal(AuthenticationStatus.Success, RunClient(server, "-a:kerberos -u:alice -r:EXAMPLE"));
                Assert.Equal(AuthenticationStatus.Success, RunClient(server, "-a:kerberos -c:\"" + certificate + "\""));
                // The disabled status comes from the server, which reads the users file named in
                // the folder it was given.
                Assert.Equal(AuthenticationStatus.AccountDisabled, RunClient(server, "-a:kerberos -u:bob@example.com"));
            }
        }

        [Fact]
        public void IncompleteArgumentsPrintTheUsage()
        {
            var folder = Parts.Copy("001");
            try
            {
                // Explicit without a password, and Kerberos with a certificate file that does not
                // exist, both stop at the usage text.
                Assert.StartsWith("Usage: AuthenticationClient", Parts.Run(folder, Client, "-a:explicit -u:alice"));
                Assert.StartsWith("Usage: AuthenticationClient", Parts.Run(folder, Client, "-a:kerberos -c:missing.cer"));
            }
            finally
            {
                Parts.Delete(folder);
            }
        }

        private static AuthenticationStatus RunClient(DelegatedServer server, string arguments)
        {
            // A fresh copy of part 001 for each run, so rewriting the ports never affects another
            // run.
            var folder = Parts.Copy("001");
            try
            {
                // Every port in the client's configuration is set to the server's port, whatever
                // it was before.
                Parts.SetPorts(Path.Combine(folder, Client + ".config"), old => server.Port);
                var output = Parts.Run(folder, Client, arguments);
                const string Prefix = "Authentication attempt resulted in: ";
                Assert.StartsWith(Prefix, output);
                // Enum.Parse throws if the text after the prefix is not a status name, which fails
                // the test.
                return (AuthenticationStatus)Enum.Parse(typeof(AuthenticationStatus), output.Substring(Prefix.Length).Trim());
            }
            finally
            {
                Parts.Delete(folder);
            }
        }
    }
}
