namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;

    /// <summary>
    ///     Indicates that the ICA launch was delayed because it cannot meet user expectations quickly. This permits Wing to defer processing until it can scale in the Cloud.
    /// </summary>
    public class LaunchDelayed : LaunchResult
    {
        /// <summary>
        ///     Gets or sets the retry hint.
        /// </summary>
        public int RetryHint { get; set; }

        /// <summary>
        ///     Gets or sets the retry key.
        /// </summary>
        public string RetryKey { get; set; }

        /// <summary>
        ///     Gets or sets the retry reason.
        /// </summary>
        public string RetryReason { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether [aggregated resource retry].
        /// </summary>
        /// <value><c>true</c> if [aggregated resource retry]; otherwise, <c>false</c>.</value>
        public bool AggregatedResourceRetry { get; set; }

        /// <summary>
        ///     Gets or sets the aggregated resource retry id hint.
        /// </summary>
        /// <value>The aggregated resource retry id hint.</value>
        public string AggregatedResourceRetryIdHint { get; set; }
    }
}
