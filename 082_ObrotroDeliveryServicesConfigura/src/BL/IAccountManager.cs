/*
 * Declares the account and application pool operations the replication logic calls. Every method
 * except StartApplicationPool is keyed by a group name.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security.Principal;

using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;

using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    public interface IAccountManager
    {
        AccountsForReplication GetAccountsForGroup(string groupName);
        void SynchroniseApplicationPools(string groupName, AppPoolInfo appPool);
        void StartApplicationPool(string appPoolName);
        void SynchroniseUserAccounts(string groupName, List<AccountInfo> accounts);
        /// <summary>
        /// Overload that passes a list of application pools along with the accounts, where the one
        /// above passes accounts alone.
        /// </summary>
        void SynchroniseUserAccounts(string groupName, List<AccountInfo> accounts, List<AppPoolInfo> appPools);
    }
}
