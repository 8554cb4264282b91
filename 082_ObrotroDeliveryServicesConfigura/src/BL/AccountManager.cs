/*
 * Reads the members of a local machine group through the WinNT directory provider and sorts them
 * into ordinary or service accounts and IIS application-pool identities. It then matches those
 * identities against the IIS manager's pools and the applications in its sites, and returns the
 * result as an AccountsForReplication snapshot. The synchronise methods apply such a snapshot
 * through the same IIS manager and the static LocalGroupManager. SynchroniseApplicationPools stops
 * each pool it handles, and only StartApplicationPool starts it again.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Linq;
    using System.Text;

    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Web.IISInterfaces;

    public class AccountManager : IAccountManager
    {
        /// <summary>
        /// Prefix for the ADSI WinNT provider; joined with the machine name it addresses the local
        /// account database.
        /// </summary>
        private const string DirectoryPath = "WinNT://";
        /// <summary>
        /// Schema class filter passed to Children.Find so that only a group of that name is
        /// returned.
        /// </summary>
        private const string GroupKey = "group";
        /// <summary>
        /// Name of the ADSI method invoked on the group entry to enumerate its members.
        /// </summary>
        private const string MembersKey = "members";
        private readonly IIISManager iisManager;

        public AccountManager(IIISManager manager)
        {
            this.iisManager = manager;
        }

        /// <summary>
        /// If the group does not exist, the member scan is skipped and appPoolNames stays empty.
        /// The IIS passes below then match nothing, so the result has empty user and pool lists.
        /// </summary>
        public AccountsForReplication GetAccountsForGroup(string groupName)
        {
            var accounts = new AccountsForReplication();
            List<AppPoolInfo> appPools = new List<AppPoolInfo>();
            using (DirectoryEntry myDirectoryCont = new DirectoryEntry(DirectoryPath + Environment.MachineName))
            {
                DirectoryEntry directoryEntryForSelectedGroup = null;
                // Maps each pool identity's name to its SID string; Dictionary.Add throws
                // ArgumentException if the same name is added twice.
                Dictionary<string, string> appPoolNames = new Dictionary<string, string>();
                try
                {
                    if (DirectoryEntry.Exists(myDirectoryCont.Path + "/" + groupName))
                    {
                        directoryEntryForSelectedGroup = myDirectoryCont.Children.Find(groupName, GroupKey);
                        // The members call returns native ADSI objects; each is wrapped in its own
                        // DirectoryEntry so its name, class, parent and properties can be read.
                        object members = directoryEntryForSelectedGroup.Invoke(MembersKey, null);
                        List<DirectoryEntry> membersCollection =
                            ((System.Collections.IEnumerable)members).Cast<object>()
                                .Select(groupMember => new DirectoryEntry(groupMember))
                                .ToList();
                        foreach (DirectoryEntry childEntry in membersCollection)
                        {
                            // Members whose name starts with "S-" in any case are skipped before
                            // their objectSid is read, so they appear in neither list.
                            if (childEntry.Name.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            // If the SID bytes cannot be converted, sid is the empty string rather
                            // than an exception.
                            string sid = ConvertByteToStringSid((byte[])childEntry.Properties["objectSid"].Value);

                            // Members of class Group are kept only when their parent is IIS
                            // APPPOOL, where they are held for pool matching, or NT SERVICE, where
                            // they are added as user accounts. Other nested groups and unknown
                            // classes are only traced.
                            switch (childEntry.SchemaClassName)
                            {
                                case "Group":
                                    ConfigurationReplicationTracer.Tracer.WriteVerbose(
                                        "AccountManager::GetAccountsForGroup: Found pseudo-user {0} [{1} {2}]",
                                        childEntry.Name,
                                        childEntry.Path,
                                        childEntry.Parent.Name);
                                    if (childEntry.Parent.Name == "IIS APPPOOL")
                                    {
                                        appPoolNames.Add(childEntry.Name, sid);
                                    }
                                    else if (childEntry.Parent.Name == "NT SERVICE")
                                    {
                                        // Account is "parent\name"; for example, parent HOST and
                                        // name svc give "HOST\svc".
                                        accounts.UserAccounts.Add(
                                            new AccountInfo
                                                {
                                                    Name = childEntry.Name,
                                                    Domain = childEntry.Parent.Name,
                                                    Path = childEntry.Path,
                                                    Sid = sid,
                                                    Account = string.Format("{0}\\{1}", childEntry.Parent.Name, childEntry.Name)
                                                });
                                    }

                                    break;
                                case "User":
                                    ConfigurationReplicationTracer.Tracer.WriteVerbose(
                                        "AccountManager::GetAccountsForGroup: Found user {0}",
                                        childEntry.Name);
                                    accounts.UserAccounts.Add(
                                        new AccountInfo
                                            {
                                                Name = childEntry.Name,
                                                Domain = childEntry.Parent.Name,
                                                Path = childEntry.Path,
                                                Sid = sid,
                                                Account = string.Format("{0}\\{1}", childEntry.Parent.Name, childEntry.Name)
                                            });
                                    break;
                                default:
                                    ConfigurationReplicationTracer.Tracer.WriteVerbose(
                                        "AccountManager::GetAccountsForGroup: Found unrecognised account type {0}",
                                        childEntry.SchemaClassName);
                                    break;
                            }
                        }
                    }

                    // Only pools that exist in IIS and were found in the group become AppPoolInfo
                    // entries. Their identity is rebuilt as "IIS APPPOOL\<name>", so pool Pool1
                    // gives "IIS APPPOOL\Pool1", with the SID taken from the group scan.
                    foreach (IAppPool appPool in this.iisManager.ApplicationPools)
                    {
                        if (appPoolNames.Keys.Contains(appPool.Name))
                        {
                            string appPoolSId = appPoolNames[appPool.Name];
                            appPools.Add(new AppPoolInfo(appPool.Name) { Account = string.Format("IIS APPPOOL\\{0}", appPool.Name), Sid = appPoolSId });
                        }
                    }

                    // Each application in each site whose pool is a group member adds its site id
                    // and virtual path to the matching pool entry. Later,
                    // SynchroniseApplicationPools uses these pairs to reassign applications on the
                    // target.
                    foreach (IWebSite site in this.iisManager.Sites)
                    {
                        var applications = site.Applications;
                        foreach (var webapp in applications.Where((IWebApplication ap) => appPoolNames.ContainsKey(ap.AppPool)))
                        {
                            // Copied into a local so the lambda captures this iteration's value.
                            var webapp1 = webapp;
                            var appPool = appPools.Where(u => u.Name == webapp1.AppPool).FirstOrDefault();
                            appPool.SitesInfo.Add(AppPoolSiteInfo.Create(site.Id, webapp.VirtualPath));
                        }
                    }
                }
                catch (Exception)
                {
                    // On any failure the group entry is disposed and the exception is rethrown
                    // with its stack intact. The using block disposes the machine entry in every
                    // case.
                    if (directoryEntryForSelectedGroup != null)
                    {
                        directoryEntryForSelectedGroup.Dispose();
                    }

                    throw;
                }
            }
            // The pool list is attached only after the directory scan and IIS passes complete
            // without an exception.
            accounts.ApplicationPools = appPools;
            return accounts;
        }

        /// <summary>
        /// Creates the pool with the snapshot's account if it is missing, then stops it and sets
        /// IsStopped on the caller's object so the caller can restart it later through
        /// StartApplicationPool. The pool identity is added to the group. Each recorded application
        /// that exists on the target and uses a different pool is moved to this one. Applications
        /// missing on the target are skipped.
        /// </summary>
        public void SynchroniseApplicationPools(string groupName, AppPoolInfo appPool)
        {
            var appPoolOnTarget = this.iisManager.FindAppPool(appPool.Name);
            if (appPoolOnTarget == null)
            {
                appPoolOnTarget = this.iisManager.CreateAppPool(appPool.Name, appPool.Account, null);
            }

            this.iisManager.StopApplicationPool(appPool.Name);
            appPool.IsStopped = true;

            ConfigurationReplicationTracer.Tracer.WriteVerbose("AccountManager::SynchroniseApplicationPools: Add {0} to group {1}", appPool.Account, groupName);
            LocalGroupManager.AddMember(appPool.Account, groupName, true);

            foreach (var siteInfo in appPool.SitesInfo)
            {
                var webapp = this.iisManager.FindApplication(siteInfo.SiteId, siteInfo.VirtualPath);
                if (webapp != null && webapp.AppPool != appPool.Name)
                {
                    this.iisManager.SetApplicationPool(webapp, appPoolOnTarget);
                }
            }
        }

        /// <summary>
        /// Counterpart to the stop in SynchroniseApplicationPools; it only forwards to the IIS
        /// manager.
        /// </summary>
        public void StartApplicationPool(string appPoolName)
        {
            this.iisManager.StartApplicationPool(appPoolName);
        }
        
        /// <summary>
        /// Re-reads the group's current members, which also walks IIS through GetAccountsForGroup.
        /// Except compares with AccountInfo's Equals and GetHashCode, so which members count as
        /// absent from the list depends on that type's equality. Each member counted as absent is
        /// removed from the group. Every listed account is then added, whether or not it is already
        /// a member.
        /// </summary>
        public void SynchroniseUserAccounts(string groupName, List<AccountInfo> accounts)
        {
            IEnumerable<AccountInfo> accountsDiff = GetAccountsForGroup(groupName).UserAccounts.Except(accounts);
            foreach (var accountDiff in accountsDiff)
            {
                ConfigurationReplicationTracer.Tracer.WriteVerbose("AccountManager::SynchroniseUserAccounts: Remove {0} from group {1}", accountDiff.Account, groupName);
                LocalGroupManager.RemoveMember(accountDiff.Account, groupName, true);
            }

            foreach (var account in accounts)
            {
                ConfigurationReplicationTracer.Tracer.WriteVerbose("AccountManager::SynchroniseUserAccounts: Add {0} to group {1}", account.Account, groupName);
                LocalGroupManager.AddMember(account.Account, groupName, true);
            }
        }

        /// <summary>
        /// Synchroniges the specified accounts on given pool.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <param name="accounts">User Accounts</param>
        /// <param name="appPools">User Application Pools to synchronise. These are automatically appended to user list</param>
        public void SynchroniseUserAccounts(string groupName, List<AccountInfo> accounts, List<AppPoolInfo> appPools)
        {
            // Each pool becomes an AccountInfo carrying only Account and Name. The caller's
            // accounts list is extended in place, so after the call it also holds these entries.
            var appPoolsAsAccounts = appPools.Select(appPool => new AccountInfo() { Account = appPool.Account, Name = appPool.Name }).ToList();
            accounts.AddRange(appPoolsAsAccounts);

            this.SynchroniseUserAccounts(groupName, accounts);
        }

        /// <summary>
        /// Converts a binary SID into its readable string form.
        /// </summary>
        /// <param name="sidBytes">Byte array respresenting the sid</param>
        /// <returns>Sid String Value</returns>
        private static string ConvertByteToStringSid(byte[] sidBytes)
        {
            var strSid = new StringBuilder();
            strSid.Append("S-");
            try
            {
                // Add SID revision.
                strSid.Append(sidBytes[0].ToString());
                // Next six bytes are SID authority value.
                if (sidBytes[2] != 0 || sidBytes[3] != 0)
                {
                    string strAuth = String.Format
                        ("0x{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}",
                        (Int16)sidBytes[2],
                        (Int16)sidBytes[3],
                        (Int16)sidBytes[4],
                        (Int16)sidBytes[5],
                        (Int16)sidBytes[6],
                        (Int16)sidBytes[7]);
                    strSid.Append("-");
                    strSid.Append(strAuth);
                }
                else
                {
                    // The first six bytes are the revision, the sub-authority count and the first
                    // four authority bytes. When the top two authority bytes are zero, the low
                    // four authority bytes are printed as a decimal number.
                    Int64 iVal = (sidBytes[7]) +
                        ((Int64)sidBytes[6] << 8) +
                        ((Int64)sidBytes[5] << 16) +
                        ((Int64)sidBytes[4] << 24);
                    strSid.Append("-");
                    strSid.Append(iVal.ToString());
                }

                // Get sub authority count...
                var subAuthorityCount = Convert.ToInt32(sidBytes[1]);
                // Sub-authority i starts at offset 8 + 4i, so it reads 8, 12, 16 and so on. If the
                // array is shorter than the count implies, the read throws and the catch below
                // applies.
                for (var i = 0; i < subAuthorityCount; i++)
                {
                    var intOffset = 8 + (i * 4);
                    UInt32 iSubAuth = BitConverter.ToUInt32(sidBytes, intOffset);
                    strSid.Append("-");
                    strSid.Append(iSubAuth.ToString());
                }
            }
            catch //Ignore sids error
            {
                // A null or truncated array ends here, so callers get an empty string instead of a
                // partial SID.
                return string.Empty;
            }

            return strSid.ToString();
        }
    }
}
