namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    /// <summary>
    /// Defines the API Namespaces.
    /// </summary>
    public static class Namespaces
    {
        /// <summary>
        /// The root account namespace.
        /// </summary>
        public const string Accounts = "http://obrotro.com/delivery-services/2-1/accounts";

        /// <summary>
        /// Uses a different host form from the accounts namespace; namespace strings must match
        /// exactly.
        /// </summary>
        public const string ServiceRecords = "http://www.obrotro.com/ServiceRecord";
    }
}
