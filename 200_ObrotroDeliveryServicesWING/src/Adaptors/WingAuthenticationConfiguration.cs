/*
 * Holds the explicit-login rules read from configuration. It also defines the base for
 * username/password tokens, which exposes the credential's name and password and gives subclasses
 * a case-insensitive UPN suffix check.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public class WingAuthenticationConfiguration
    {
        public WingCredentialFormat CredentialFormat { get; set; }
        public bool RestrictDomains { get; set; }
        public List<string> LoginDomains { get; set; }
        public List<string> UPNSuffixes { get; set; }
    }

    public abstract class WingExplicitAccessToken : WingSIDBasedAccessToken
    {
        /// <summary>
        /// The credential is passed on as a SIDBasedToken; if it is not one, the cast yields null
        /// and the base constructor throws ArgumentNullException.
        /// </summary>
        internal WingExplicitAccessToken(com.obrotro.authentication.tokens.ChangeablePasswordBasedAccessToken token)
            : base(token as com.obrotro.authentication.tokens.SIDBasedToken)
        {
        }

        /// <summary>
        /// Returns true when suffix matches any entry ignoring case, so "Example.COM" matches
        /// "example.com"; a null suffix is always false.
        /// </summary>
        protected static bool IsValidUPNSuffix(string suffix, List<string> suffixes)
        {
            if (suffix != null)
            {
                foreach (string sfx in suffixes)
                {
                    if (sfx.Equals(suffix, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public string UserName
        {
            // Both properties return null rather than throwing when the held token is not a
            // ChangeablePasswordBasedAccessToken.
            get { return ExplicitToken != null ? ExplicitToken.ShortUserName : null; }
        }

        public string Password
        {
            get { return ExplicitToken != null ? ExplicitToken.Password : null; }
        }

        protected com.obrotro.authentication.tokens.ChangeablePasswordBasedAccessToken ExplicitToken
        {
            get { return Token as com.obrotro.authentication.tokens.ChangeablePasswordBasedAccessToken; }
        }
    }
}
