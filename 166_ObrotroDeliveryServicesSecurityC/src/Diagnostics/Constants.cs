namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics
{
    /// <summary>
    ///   Constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        ///   Category used to write traces to the correct category
        /// </summary>
        public const string Category = "Obrotro Delegated Directory Claim Factory";
    }
}
