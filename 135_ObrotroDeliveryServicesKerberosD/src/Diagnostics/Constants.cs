namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server.Diagnostics
{
    /// <summary>
    /// Declares constants for Delegated Kerberos Authentication
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Diagnostics categories for constrained delegation
        /// </summary>
        public const string Category = "Obrotro Delegated Kerberos Authentication";
    }
}
