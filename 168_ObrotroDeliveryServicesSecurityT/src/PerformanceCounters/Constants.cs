namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters
{
    /// <summary>
    /// Constant values used by the Saml11 performance counters
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Category name for all the Saml11 performance counters
        /// </summary>
        public const string Category = "Obrotro Saml11 Tokens";
    }
}
