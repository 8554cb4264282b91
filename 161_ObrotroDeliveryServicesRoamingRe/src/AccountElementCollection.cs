using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    /// <summary>
    /// Represents a collection of AccountElement configuration elements.
    /// </summary>
    [ConfigurationCollection(typeof(AccountElement), AddItemName = AccountElementName)]
    public class AccountElementCollection : ConfigurationElementCollection<string, AccountElement>
    {
        /// <summary>
        /// Name of the element of each item.
        /// </summary>
        private const string AccountElementName = "account";
    }
}
