/*
 * Converts caller credentials into WING access tokens from four kinds of input: an explicit
 * username, domain and password; a username and domain with SID strings; a claims principal; and a
 * Windows identity. Explicit credentials are routed by the account's shape: an '@' means a UPN
 * token, a '\' means a domain-qualified name, and anything else needs a separate or default
 * domain. The private helpers split and trim account strings and throw specific exceptions for
 * blank or malformed parts. The public overloads wrap token building in try blocks that turn
 * ArgumentException and its subclasses into InvalidCredentialsFormatException. The claims path
 * reuses the explicit and SID overloads and merges their results into one token.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Exceptions;

namespace Obrotro.DeliveryServices.WING
{
    /// <summary>
    /// Holds no fields, so each conversion depends only on its arguments.
    /// </summary>
    public static class AccessTokenConverter
    {
        /// <summary>
        /// Convert a common WING explicit access token format to a provider recognized WingAccessToken
        /// </summary>
        public static WingExplicitAccessToken GetAccessToken(string username, string domain, string password, string defaultDomain, WingAuthenticationConfiguration authConfig)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new BlankUsernameException();
            }

            // Only null is rejected, so an empty password is passed on unchanged.
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            if (authConfig == null)
            {
                throw new ArgumentNullException("authConfig");
            }

            // The null checks above sit outside this try, so their ArgumentNullExceptions reach a
            // direct caller unchanged. When this overload is reached through the claims overload,
            // that method's own try converts them instead.
            try
            {
                // A UPN already carries its realm, so supplying a separate domain alongside it is
                // rejected.
                if (username.Contains("@"))
                {
                    if (!String.IsNullOrEmpty(domain))
                    {
                        throw new InvalidDomainException();
                    }
                    return CreateUPNToken(username, password, authConfig);
                }
                return CreateUDPToken(username, domain, password, defaultDomain, authConfig);
            }
            catch (ArgumentException)
            {
                throw new InvalidCredentialsFormatException();
            }
        }

        public static WingSIDAccessToken GetAccessToken(string username, string domain, string userSid, ICollection<string> groupSids, WingAuthenticationConfiguration authConfig)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new BlankUsernameException();
            }

            // Unlike the explicit overload, this one has no default domain to fall back on, so the
            // domain must be given.
            if (string.IsNullOrEmpty(domain))
            {
                throw new InvalidDomainException();
            }

            if (userSid == null)
            {
                throw new ArgumentNullException("userSid");
            }
            // Any exception from the SecurityIdentifier constructor means the string is not in SID
            // form, and it is reported as InvalidUserSIDException.
            try
            {
                //just to validate we don't really need it here as WING taking a string for sids
                new SecurityIdentifier(userSid);
            }
            catch (Exception)
            {
                throw new InvalidUserSIDException();
            }

            // An empty collection is treated the same as a missing one and also raises
            // ArgumentNullException.
            if (groupSids == null || groupSids.Count == 0)
            {
                throw new ArgumentNullException("groupSids");
            }

            if (authConfig == null)
            {
                throw new ArgumentNullException("authConfig");
            }

            // The username must be bare here because the domain travels separately. The claims
            // path satisfies this by splitting the principal name first.
            if (username.Contains("@") || username.Contains(@"\"))
            {
                throw new InvalidCredentialsFormatException();
            }
            

            // Copies the collection into an array in enumeration order, validating each entry on
            // the way. The first malformed SID stops the loop with InvalidGroupSIDException.
            var groupSidsStr = new string[groupSids.Count];
            int i = 0;
            foreach (var groupSid in groupSids)
            {
                try
                {
                    //just to validate we don't really need it here as WING taking a string for sids
                    new SecurityIdentifier(groupSid);
                }
                catch (Exception)
                {
                    throw new InvalidGroupSIDException();                    
                }
                groupSidsStr[i++] = groupSid;
            }
            try
            {
                return new WingSIDAccessToken(new com.obrotro.authentication.tokens.SimpleSIDToken(username, domain, userSid, groupSidsStr), authConfig);
            }
            catch (ArgumentException)
            {
                throw new InvalidCredentialsFormatException();
            }
        }

        /// <summary>
        /// From ClaimsPrincipal (from WIF) convert to WingAccessToken
        /// </summary>
        public static WingAccessToken GetAccessToken(IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");                
            }
            if (authConfig == null)
            {
                throw new ArgumentNullException("authConfig");
            }
            try
            {
                WingAccessToken returnValue = null;

                // The result depends on claim order. If a password claim comes first, a later SID
                // claim writes its SIDs into the explicit token. If a SID claim comes first, the
                // password claim's new token copies the SIDs across. With several SID claims and
                // no password claim, the last one wins.
                foreach (var claim in principal.Claims)
                {
                    if (HasPasswordClaim.IsHasPasswordClaim(claim))
                    {
                        returnValue = ProcessHasPasswordClaim(claim, returnValue, principal, authConfig);
                    }
                    if (SecurityIdentifierClaim.IsSecurityIdentifierClaim(claim))
                    {
                        returnValue = ProcessSIDClaim(claim, returnValue, principal, authConfig);
                    }
                }
                // No recognised claim leaves the result null. The ArgumentOutOfRangeException
                // thrown here is itself an ArgumentException, so the caller sees
                // InvalidCredentialsFormatException.
                if (returnValue == null)
                {
                    throw new ArgumentOutOfRangeException("principal");
                }
                return returnValue;
            }
            catch (ArgumentException)
            {
                throw new InvalidCredentialsFormatException();
            }
        }

        public static WingWindowsAccessToken GetAccessToken(WindowsIdentity windowsIdentity, WingAuthenticationConfiguration authConfig)
        {
            if (windowsIdentity == null)
            {
                throw new ArgumentNullException("windowsIdentity");
            }
            if (authConfig == null)
            {
                throw new ArgumentNullException("authConfig");
            }
            // Guest or unauthenticated identities yield null rather than an exception, so callers
            // must check the result.
            if (windowsIdentity.IsGuest || !windowsIdentity.IsAuthenticated)
            {
                return null;
            }
            var windowsToken = new WingWindowsAccessToken(new com.obrotro.authentication.tokens.WindowsToken(windowsIdentity), authConfig);
            return windowsToken;
        }


        #region helpers

        private static WingAccessToken ProcessSIDClaim(Claim claim, WingAccessToken accessToken, IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig)
        {
            var newAccessToken = GetAccessTokenFromSIDClaim(principal, authConfig, claim);
            // Keeps the explicit token, which carries the password, and only adds identity SIDs to
            // it. Any other existing token is replaced by the new SID token.
            var existingAccessToken = accessToken as WingExplicitAccessToken;
            if ( existingAccessToken != null)
            {
                existingAccessToken.UserSID = newAccessToken.UserSID;
                existingAccessToken.GroupSIDs = newAccessToken.GroupSIDs;
            }
            else
            {
                accessToken = newAccessToken;
            }
            return accessToken;
        }

        private static WingAccessToken ProcessHasPasswordClaim(Claim claim, WingAccessToken accessToken, IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig)
        {
            var newAccessToken = GetAccessTokenFromPasswordClaim(principal, authConfig, claim);
            // The new explicit token always replaces the current one. SIDs are carried over only
            // when the current token is SID-based.
            var existingAccessToken = accessToken as WingSIDBasedAccessToken;
            if ( existingAccessToken!= null)
            {
                newAccessToken.UserSID = existingAccessToken.UserSID;
                newAccessToken.GroupSIDs = existingAccessToken.GroupSIDs;
            }
            accessToken = newAccessToken;
            return accessToken;
        }

        private static WingSIDAccessToken GetAccessTokenFromSIDClaim(IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig, Claim claim)
        {
            var groupSids = SecurityIdentifierClaim.Groups(claim);
            var userSid = SecurityIdentifierClaim.User(claim);
            var accountName = principal.Name;
            string username;
            string domain;
            ParseAcountName(accountName, out username, out domain);
            var sidAccessToken = GetAccessToken(username, domain, userSid, groupSids, authConfig);
            return sidAccessToken;
        }

        public static void ParseAcountName(string account, out string username, out string domain)
        {
            if (account.Contains("@"))
            {
                ValidateUPNAccount(account, out username, out domain); return;
            }
            ValidateNTSlashUDPAccount(account, out username, out domain);
        }


        private static WingExplicitAccessToken GetAccessTokenFromPasswordClaim(IClaimsPrincipal principal, WingAuthenticationConfiguration authConfig, Claim claim)
        {
            var accountName = principal.Name;
            var password = HasPasswordClaim.GetPassword(claim);
            // Both the domain and the default domain are null, so the principal name must carry
            // its own domain. A bare name reaches CreateNTStandardUDPToken and throws
            // InvalidDomainException.
            var explicitAccessToken = GetAccessToken(accountName, null, password, (string)null, authConfig);
            return explicitAccessToken;
        }


        private static WingUPNAccessToken CreateUPNToken(string account, string password, WingAuthenticationConfiguration authConfig)
        {
            string sUsername;
            string sDomain;
            // This call exists only to throw on a malformed UPN; the parsed username and domain
            // are discarded.
            ValidateUPNAccount(account, out sUsername, out sDomain);
            //WING takes UPNToken as username@domain so just pass in the raw account
            return new WingUPNAccessToken(new com.obrotro.authentication.tokens.UPNCredentials(account, password), authConfig);
        }

        private static WingUDPAccessToken CreateUDPToken(string account, string domain, string password, string defaultDomain, WingAuthenticationConfiguration authConfig)
        {
            //check if NT_SlashUDP
            if (account.Contains(@"\"))
            {
                if (!String.IsNullOrEmpty(domain))
                {
                    throw new InvalidDomainException();
                }
                return CreateNTSlashUDPToken(account, password, authConfig);
            }

            return CreateNTStandardUDPToken(account, domain, password, defaultDomain, authConfig);
        }


        private static WingUDPAccessToken CreateNTSlashUDPToken(string account, string password, WingAuthenticationConfiguration authConfig)
        {
            string username;
            string domain;
            ValidateNTSlashUDPAccount(account, out username, out domain);
            //Wing builds a UDP from a username, domain and password so pass the pieces independently
            return new WingUDPAccessToken(new com.obrotro.authentication.tokens.UserDomainPasswordCredentials(username, domain, password), authConfig);
        }

        private static WingUDPAccessToken CreateNTStandardUDPToken(string username, string domain, string password, string defaultDomain, WingAuthenticationConfiguration authConfig)
        {
            // An explicit domain wins over the default. For example, ("user", "X", pw, "DEF") uses
            // "X", while ("user", "", pw, "DEF") falls back to "DEF". Only null or empty counts as
            // missing, so a whitespace domain is used as given.
            if (!String.IsNullOrEmpty(domain))
            {
                return new WingUDPAccessToken(new com.obrotro.authentication.tokens.UserDomainPasswordCredentials(username, domain, password), authConfig);
            }

            //try to use the default domain
            if (String.IsNullOrEmpty(defaultDomain))
            {
                throw new InvalidDomainException();
            }
            return new WingUDPAccessToken(new com.obrotro.authentication.tokens.UserDomainPasswordCredentials(username, defaultDomain, password), authConfig);
        }

        private static void ValidateNTSlashUDPAccount(string account, out string username, out string domain)
        {
            string[] tokens = account.Split(new[] { '\\' });
            if (tokens.Length != 2)
            {
                throw new InvalidUDPFormatException();
            }
            if (tokens[0].Trim().Length == 0)
            {
                throw new InvalidDomainException();
            }
            if (tokens[1].Trim().Length == 0)
            {
                throw new BlankUsernameException();
            }
            username = tokens[1].Trim();
            domain = tokens[0].Trim();
        }

        private static void ValidateUPNAccount(string account, out string username, out string domain)
        {
            // For example, "a@b" gives username "a" and domain "b". "a@b@c" gives three parts and
            // throws InvalidUPNFormatException, and " @b" throws BlankUsernameException after
            // trimming.
            string[] tokens = account.Split(new[] { '@' });
            if (tokens.Length != 2)
            {
                throw new InvalidUPNFormatException();
            }
            if (tokens[0].Trim().Length == 0)
            {
                throw new BlankUsernameException();
            }
            if (tokens[1].Trim().Length == 0)
            {
                throw new InvalidDomainException();
            }
            username = tokens[0].Trim();
            domain = tokens[1].Trim();
        }

        #endregion helpers
    }
}
