/*
 * Holds the application pools and user accounts to be replicated. Both lists start empty, so
 * callers can add items without a null check.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AccountsForReplication
    {
        public AccountsForReplication()
        {
            ApplicationPools = new List<AppPoolInfo>();
            UserAccounts = new List<AccountInfo>();
        }

        public List<AppPoolInfo> ApplicationPools { get; set; }
        public List<AccountInfo> UserAccounts { get; set; }
    }
}
