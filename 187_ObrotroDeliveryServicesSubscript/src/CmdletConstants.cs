namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Installer
{
    /// <summary>
    /// Constants for Cmdlets
    /// </summary>
    public static class CmdletConstants
    {
        /// <summary>
        /// The noun to be used by all subscription cmdlets
        /// </summary>
        public const string SubscriptionsSynchroniserNoun = "DSSubscriptionsSynchroniser";
    }
}
