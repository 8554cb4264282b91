// Stand-in for a Windows domain (no domain controller on these machines): the explicit
// authenticator that checks a user name and password as a domain logon would, against the
// accounts of a users file (see DomainAccount), and changes passwords in that file. The file is
// the one the constructor names, else the appSettings value "WindowsDomain.UsersFile".
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;

namespace WindowsDomain
{
    public class WindowsDomainAuthenticator : IExplicitAuthenticator
    {
        public const string UsersFileSetting = "WindowsDomain.UsersFile";

        private const string DomainSidPrefix = "S-1-5-21-1004336348-1177238915-682003330-";

        private const string DomainUsersRid = "513";

        private static readonly object FileLock = new object();

        private readonly string usersFile;

        public WindowsDomainAuthenticator() : this(ConfigurationManager.AppSettings[UsersFileSetting])
        {
        }

        public WindowsDomainAuthenticator(string usersFile)
        {
            if (string.IsNullOrEmpty(usersFile))
            {
                throw new ConfigurationErrorsException("No users file: set the appSetting " + UsersFileSetting);
            }

            this.usersFile = usersFile;
        }

        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            var accounts = Read();
            int index = Find(accounts, userInfo);
            var result = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed, UserInfo = userInfo };
            if (index < 0 || !string.Equals(accounts[index].Password, userInfo.Password, StringComparison.Ordinal))
            {
                return result;
            }

            var account = accounts[index];
            if (account.Flags.Contains("disabled"))
            {
                result.AuthenticationStatus = AuthenticationStatus.FailedAccountDisabled;
            }
            else if (account.Flags.Contains("locked"))
            {
                result.AuthenticationStatus = AuthenticationStatus.FailedAccountLockedOut;
            }
            else if (account.Flags.Contains("expired"))
            {
                userInfo.PasswordExpired = true;
                result.AuthenticationStatus = AuthenticationStatus.FailedSecretExpired;
            }
            else if (account.Flags.Contains("mustchange"))
            {
                userInfo.PasswordExpired = true;
                result.AuthenticationStatus = AuthenticationStatus.FailedChangeExpiredSecret;
            }
            else
            {
                // Account identifiers follow the account's place in the file, as relative ids do
                // in a domain.
                userInfo.UserSecurityIdentifier = DomainSidPrefix + (1100 + index);
                // Each successful logon carries only Domain Users (relative id 513), unlike a real
                // domain logon, which also lists every other group of the account. The user's
                // relative id is 1100 plus the account's place in the file: the third account gets
                // 1102. So moving or deleting a line changes the SID of each account after it,
                // which a real domain never does.
                userInfo.Groups = new List<string> { DomainSidPrefix + DomainUsersRid };
                result.AuthenticationStatus = AuthenticationStatus.Success;
                result.PasswordInfo = new UserPasswordInfo
                {
                    CanChangePassword = true,
                    PasswordExpiryWarning = obtainExpiryInformation && account.ExpiresInDays.HasValue ? new PasswordExpiryWarning(account.ExpiresInDays.Value) : null
                };
            }

            return result;
        }

        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            lock (FileLock)
            {
                var accounts = Read();
                int index = Find(accounts, userInfo);
                var result = new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.OldInvalid, UserInfo = userInfo };
                if (index < 0 || !string.Equals(accounts[index].Password, oldPassword, StringComparison.Ordinal))
                {
                    return result;
                }

                if (string.IsNullOrEmpty(newPassword))
                {
                    result.ChangePasswordStatus = ChangePasswordStatus.NewInvalid;
                    return result;
                }

                // Only the current password counts as a repeat, and no length or complexity rule
                // is checked, whereas a real domain applies whatever history and complexity policy
                // it is set to.
                if (string.Equals(newPassword, oldPassword, StringComparison.Ordinal))
                {
                    result.ChangePasswordStatus = ChangePasswordStatus.NewInvalidPasswordHistory;
                    return result;
                }

                var account = accounts[index];
                account.Password = newPassword;
                account.Flags.Remove("expired");
                account.Flags.Remove("mustchange");
                File.WriteAllLines(this.usersFile, accounts.Select(a => a.ToString()));

                userInfo.Password = newPassword;
                userInfo.PasswordExpired = false;
                result.ChangePasswordStatus = ChangePasswordStatus.Success;
                return result;
            }
        }

        private List<DomainAccount> Read()
        {
            lock (FileLock)
            {
                return File.ReadAllLines(this.usersFile)
                    .Where(line => line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                    .Select(DomainAccount.Parse)
                    .ToList();
            }
        }

        // DOMAIN\user matches the account's domain; user@suffix matches it when the suffix is the
        // domain name or starts with it and a dot (corp.example for CORP).
        private static int Find(IList<DomainAccount> accounts, UserInfo userInfo)
        {
            string domain = userInfo.IsUserPrincipalName ? userInfo.UpnSuffix : userInfo.Domain;
            string user = userInfo.IsUserPrincipalName ? userInfo.Username.Split('@')[0] : userInfo.Username;
            if (string.IsNullOrEmpty(domain) || string.IsNullOrEmpty(user))
            {
                return -1;
            }

            for (int i = 0; i < accounts.Count; i++)
            {
                var account = accounts[i];
                bool domainMatches = string.Equals(account.Domain, domain, StringComparison.OrdinalIgnoreCase)
                    || domain.StartsWith(account.Domain + ".", StringComparison.OrdinalIgnoreCase);
                if (domainMatches && string.Equals(account.User, user, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
