/*
 * Wraps authentication tokens in a small class hierarchy. The root keeps the non-null token, the
 * SID layer reads and writes user and group SIDs on it, and WingSIDAccessToken checks the token's
 * domain against the configured login domains when it is built. Each typed property casts Token to
 * the type it needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.WING.Exceptions;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    public abstract class WingAccessToken
    {
        /// <summary>
        /// A null token is rejected here, so Token is never null after construction.
        /// </summary>
        internal WingAccessToken(AccessToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            Token = token;
        }

        public AccessToken Token { get; private set; }

        public bool IsSmartcard { get; set; }

        protected static bool IsValidDomain(string domain, List<string> domains)
        {
            // Matching ignores case, so "CORP" passes when LoginDomains holds "corp"; a null
            // domain never matches.
            return (domain != null) && domains.Any(
                loginDomain => loginDomain.Equals(domain, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class WingSIDBasedAccessToken : WingAccessToken
    {
        internal WingSIDBasedAccessToken(SIDBasedToken token)
            : base(token)
        {
        }

        public string[] GroupSIDs
        {
            // Setters write straight to the wrapped token, so anything else holding that token
            // sees the change.
            get { return SIDBasedToken.GroupSids; }
            set { SIDBasedToken.GroupSids = value; }
        }

        public string UserSID
        {
            get { return SIDBasedToken.UserSid; }
            set { SIDBasedToken.UserSid = value; }
        }

        public string UserIdentity
        {
            get { return SIDBasedToken.UserIdentity; }
        }

        protected SIDBasedToken SIDBasedToken
        {
            get { return Token as SIDBasedToken; }
        }
    }

    public class WingSIDAccessToken : WingSIDBasedAccessToken
    {
        public WingSIDAccessToken(SimpleSIDToken token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            // Validation runs in the constructor, so a token from a disallowed domain never yields
            // an instance; the InvalidDomainException propagates to the caller.
            Validate(authConfig);
        }

        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            // With RestrictDomains false, any domain is accepted, including null.
            if (authConfig.RestrictDomains)
            {
                string domain = SIDToken.Domain;
                if (IsValidDomain(domain, authConfig.LoginDomains) == false)
                {
                    throw new InvalidDomainException();
                }
            }
        }

        public string UserName
        {
            get { return SIDToken.ShortUserName; }
        }

        public string Domain
        {
            get { return SIDToken.Domain; }
        }

        protected SimpleSIDToken SIDToken
        {
            get { return Token as SimpleSIDToken; }
        }
    }
}
