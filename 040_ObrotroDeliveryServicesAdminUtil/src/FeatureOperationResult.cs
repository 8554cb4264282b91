namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Holds the status of add/remove feature.
    /// </summary>
    public class FeatureOperationResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether operation was executed successfully
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether restart is needed.
        /// </summary>
        public RestartNeeded Restart { get; set; }
    }
}
