namespace Obrotro.DeliveryServices.AccountsService.Contract
{
    /// <summary>
    /// Defines the API mimetypes.
    /// </summary>
    public static class Mimetypes
    {
        /// <summary>
        /// The root document for the account collection.
        /// </summary>
        public const string Accounts = "application/vnd.obrotro.roamingaccounts+xml";

        /// <summary>
        /// The account document.
        /// </summary>
        public const string Account = "application/vnd.obrotro.roamingaccount+xml";
    }
}
