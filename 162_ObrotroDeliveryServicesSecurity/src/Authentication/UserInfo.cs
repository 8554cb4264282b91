using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Authentication
{                      
    public class UserInfo
    {
        /// <summary>
        /// Rejected as the domain part of a SAM account.
        /// </summary>
        private const string LocalDomain = ".";

        private string userIdentity;

        public string UserIdentity
        {
            get { return userIdentity; }
            set
            {
                // The UPN test runs first, so a value holding both '@' and '\' is handled as a
                // UPN. For a UPN, Username receives the whole canonical UPN: " bob @ corp" becomes
                // "bob@corp" in both UserIdentity and Username, with UpnSuffix "corp".
                if (IsUPN(value))
                {
                    string upnSuffix;
                    // The checks run before any out value is written, so a rejected value throws
                    // and leaves the previous identity and parts untouched.
                    ValidateUpnAccount(value, out userIdentity, out upnSuffix);

                    Username = userIdentity;
                    Domain = null;
                    UpnSuffix = upnSuffix;
                }
                else if (IsSAM(value))
                {
                    string username;
                    string domain;
                    // For example, " DOM \ bob " becomes UserIdentity "DOM\bob", Username "bob"
                    // and Domain "DOM".
                    SplitAndValidateSamAccount(value, out username, out domain, out userIdentity);

                    Username = username;
                    Domain = domain;
                    UpnSuffix = null;
                }
                else
                {
                    // Anything else, including null and empty, is stored unchanged as both
                    // identity and username, with no validation.
                    userIdentity = Username = value;

                    Domain = UpnSuffix = null;
                }
            }
        }

        public string Username { get; private set; }
        public string Domain { get; private set; }
        public string UpnSuffix { get; private set; }
        public string UserSecurityIdentifier { get; set; }
        public IList<string> Groups { get; set; }

        public string Password { get; set; }
        public bool PasswordExpired { get; set; }

        public bool IsUserPrincipalName
        {
            get { return IsUPN(UserIdentity); }
        }

        public bool IsDomainUserName
        {
            get { return IsSAM(UserIdentity); }
        }

        #region Static Functions

        /// <summary>
        /// Determines whether input is a UPN
        /// </summary>
        /// <param name="userIdentity">Input string that can be a UPN or SAM.</param>
        /// <returns>Returns true if input has an '@' character.</returns>
        [Localizable(false)]
        public static bool IsUPN(string userIdentity)
        {
            // Only looks for an '@'. Well-formedness is left to ValidateUpnAccount, so "a@b@c"
            // passes here and fails there.
            return !string.IsNullOrEmpty(userIdentity) && userIdentity.Contains("@");
        }

        /// <summary>
        /// Determines if any input account string is a SAM account. SAM accounts are of the format DOMAIN\USERNAME and UPNs
        /// are of the username@UPNSUFFIX format.
        /// </summary>
        /// <param name="userIdentity">Input string that can be a UPN or SAM.</param>
        /// <returns>Returns true or false depending upon whether or not the input name is in SAM format.</returns>
        [Localizable(false)]
        public static bool IsSAM(string userIdentity)
        {
            return !string.IsNullOrEmpty(userIdentity) && userIdentity.Contains("\\");
        }

        /// <summary>
        /// For UPNs, bare names and null, the input comes back as the username with a null domain.
        /// Only SAM strings are split, and those are validated, so a malformed one throws instead
        /// of returning.
        /// </summary>
        public static void SplitSAM(string userId, out string username, out string domain)
        {
            username = userId;
            domain = null;

            // no splitting required.
            if (IsUPN(userId)) return;

            if (IsSAM(userId))
            {
                string canonicalisedAccount;
                SplitAndValidateSamAccount(userId, out username, out domain, out canonicalisedAccount);
            }
        }

        private static void SplitAndValidateSamAccount(string account, out string username, out string domain, out string canonicalisedAccount)
        {
            // Exactly one backslash is required: "A\B\C" splits into three parts and is rejected.
            var samParts = account.Split('\\');

            if (samParts.Length != 2)
                throw new InvalidCredentialsFormatException(string.Format(Resources.ExpectedSAMCredentialFormat, account));

            string domainPart = samParts[0].Trim();
            if (domainPart.Length == 0)
                throw new InvalidCredentialsFormatException(Resources.DomainNotFound);

            string usernamePart = samParts[1].Trim();
            if (usernamePart.Length == 0)
                throw new InvalidCredentialsFormatException(Resources.UsernameNotSpecified);

            // Compared after trimming, so " .\bob" is refused just as ".\bob" is.
            if (domainPart.Equals(LocalDomain))
                throw new InvalidDomainException(Resources.LocalDomainNotAllowed);

            username = usernamePart;
            domain = domainPart;
            // The canonical form drops the whitespace trimmed from each part.
            canonicalisedAccount = string.Format("{0}\\{1}", domain, username);
        }

        private static void ValidateUpnAccount(string account, out string validatedAccount, out string suffix)
        {
            // Exactly one '@' is required, so "a@b@c" splits into three parts and is rejected.
            var upnParts = account.Split('@');

            if (upnParts.Length != 2)
                throw new InvalidCredentialsFormatException(string.Format(Resources.ExpectedUPNCredentialFormat, account));

            string usernamePart = upnParts[0].Trim();
            if (usernamePart.Length == 0)
                throw new InvalidCredentialsFormatException(Resources.UsernameNotSpecified);

            string suffixPart = upnParts[1].Trim();
            if (suffixPart.Length == 0)
                throw new InvalidCredentialsFormatException(Resources.DomainNotFound);

            suffix = suffixPart;
            validatedAccount = string.Format("{0}@{1}", usernamePart, suffix);
        }

        /// <summary>
        /// A UPN or SAM username takes precedence, and the domain arguments are then ignored. Only
        /// a bare name is joined with domain, or with defaultDomain when domain is null or empty.
        /// For example, ("bob", "", "CORP") gives CORP\bob.
        /// </summary>
        public static UserInfo Parse(string username, string domain, string defaultDomain, string password, bool? passwordExpired)
        {
            if (string.IsNullOrEmpty(username))
                throw new BlankUsernameException(Resources.UsernameNotSpecified);

            UserInfo ui = null;

            if (IsUPN(username))
            {
                string upnSuffix;
                string validatedAccount;
                ValidateUpnAccount(username, out validatedAccount, out upnSuffix);

                ui = new UserInfo { UserIdentity = validatedAccount };
            }

            // This is not an else branch. A name holding both '@' and '\' must also pass the SAM
            // checks, and the object built here replaces the UPN one, though its setter still
            // classes the value as a UPN.
            if (IsSAM(username))
            {
                string UsernamePart;
                string canonicalisedSamAccount;

                SplitAndValidateSamAccount(username, out UsernamePart, out domain, out canonicalisedSamAccount);

                ui = new UserInfo { UserIdentity = canonicalisedSamAccount };
            }

            // domain and defaultDomain can both be blank, if only username was specified.
            if (ui == null)
            {
                if (string.IsNullOrEmpty(domain) && string.IsNullOrEmpty(defaultDomain))
                    throw new MissingDomainException(Resources.DomainNotFound);

                // Only the exact string "." is matched here. The combined name then passes through
                // the UserIdentity setter, whose SAM checks trim the domain and reject "." again,
                // so " . " or a defaultDomain of "." also ends in InvalidDomainException.
                if (domain == ".")
                    throw new InvalidDomainException(Resources.LocalDomainNotAllowed);

                ui = new UserInfo { UserIdentity = string.Format(@"{0}\{1}", (!string.IsNullOrEmpty(domain) ? domain : defaultDomain), username) };
            }

            // A null password or a null expiry flag leaves the property at its default, null or
            // false.
            if (password != null)
            {
                ui.Password = password;
            }

            if (passwordExpired != null)
            {
                ui.PasswordExpired = (bool)passwordExpired;
            }

            return ui;
        }

        /// <summary>
        /// Parse without an expiry flag, which leaves PasswordExpired false.
        /// </summary>
        public static UserInfo Parse(string username, string domain, string defaultDomain, string password)
        {
            return Parse(username, domain, defaultDomain, password, null);
        }

        #endregion
    }
}
