namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    /// <summary>
    /// Defines the SettingInfo class.
    /// </summary>
    public class SettingInfo
    {
        /// <summary>
        /// Gets or sets serializer of the payload. 
        /// </summary>
        public string PayloadSerializer { get; set; }

        /// <summary>
        /// Gets or sets serialized data of the payload.
        /// </summary>
        public string PayloadData { get; set; }
    }
}
