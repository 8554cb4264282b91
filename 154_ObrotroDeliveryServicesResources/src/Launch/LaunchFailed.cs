namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;

    /// <summary>
    ///     Indicates failure of the ICA launch request.
    /// </summary>
    public class LaunchFailed : LaunchResult
    {
        /// <summary>
        ///     Gets or sets the message key.
        /// </summary>
        public string MessageKey { get; set; }
    }
}
