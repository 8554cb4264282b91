namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    using System;

    /// <summary>
    /// The key value pair that represents the node settings
    /// </summary>
    [Serializable]
    public struct SettingEntry
    {
        /// <summary>
        /// Sequence decides which copy wins between servers: the higher value replaces the lower.
        /// </summary>
        public uint Sequence;

        public string PayloadSerializer { get; set; }

        public string PayloadData { get; set; }
    }
}
