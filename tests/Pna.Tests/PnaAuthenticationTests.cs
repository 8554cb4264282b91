/*
 * Drives a password change over HTTP against an authentication web application and checks both the
 * reply and the users file it rewrites. A machine certificate is installed first and removed in a
 * finally block, so it is cleaned up even when the site fails to start. The site is laid out with
 * the service's parts plus 142, gets its address and the certificate thumbprint written into
 * Web.config, and is seeded with a users file that marks one account for a change and leaves the
 * other unmarked. The ChangePassword helper builds each request body.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using AuthProtocols.Tests;
using Security.Tests;
using Xunit;

namespace Pna.Tests
{
    /// <summary>
    /// The PNAgent protocol of the authentication service (142 added to 069's web application): a
    /// PNAgent client changes an expired password, checked and changed by the explicit core against
    /// the domain stand-in.
    /// </summary>
    public class PnaAuthenticationTests
    {
        [Fact]
        public void ExpiredPasswordIsChangedAndAValidOneIsNot()
        {
            MachineCertificate.Install();
            try
            {
                // The configure callback runs once the site's address is known; it puts that
                // address in place of the fixed one and puts the installed certificate's
                // thumbprint in place of THUMBPRINT.
                using (var site = new Site(AuthenticationService.Web, AuthenticationService.Bins.Concat(new[] { "142" }).ToArray(), new[] { "142" },
                    (config, url) => config.Replace("http://127.0.0.1:8080", url).Replace("THUMBPRINT", MachineCertificate.Thumbprint),
                    new Dictionary<string, string> { { "App_Data/users.txt", "EXAMPLE\\alice:Secret1:mustchange\nEXAMPLE\\bob:Secret2\n" } }))
                using (var client = new HttpClient())
                {
                    var changed = client.PostAsync(site.Server.BaseUrl + "/PNAgent/ChangePassword", ChangePassword("alice", "Secret1", "Secret3")).Result;
                    // bob's password has no flag in the users file, so this change is expected to
                    // be refused.
                    var refused = client.PostAsync(site.Server.BaseUrl + "/PNAgent/ChangePassword", ChangePassword("bob", "Secret2", "Secret4")).Result;

                    string response = changed.Content.ReadAsStringAsync().Result;
                    // On failure the message shows the body and every response header, because a
                    // refused change reports its error id in a header.
                    Assert.True(response.Contains("<ResponseChangePassword"), response + string.Join(",", changed.Headers.Select(h => h.Key + "=" + string.Join(" ", h.Value))));
                    // The change is confirmed on disk: the laid-out site's users file now holds
                    // alice's new password.
                    Assert.Contains("EXAMPLE\\alice:Secret3", File.ReadAllText(Path.Combine(site.Server.Site, "App_Data", "users.txt")));
                    Assert.Equal("ChangePasswordErrorOperationFailed", refused.Headers.GetValues("DPErrorId").Single());
                }
            }
            finally
            {
                MachineCertificate.Remove();
            }
        }

        private static StringContent ChangePassword(string user, string oldPassword, string newPassword)
        {
            // Values are concatenated without XML escaping, so callers must pass plain text with
            // no angle brackets or ampersands.
            return new StringContent("<?xml version=\"1.0\" encoding=\"UTF-8\"?><AdminProtocol version=\"4.2\"><RequestChangePassword><UserName>" + user
                + "</UserName><Domain type=\"NT\">EXAMPLE</Domain><OldPassword>" + oldPassword + "</OldPassword><NewPassword>" + newPassword
                + "</NewPassword></RequestChangePassword></AdminProtocol>", Encoding.UTF8, "text/xml");
        }
    }
}
