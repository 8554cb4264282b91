namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    /// <summary>
    /// structure for hold version defail info from SchemaDetails table
    ///</summary>
    public class SchemaDetailsInfo
    {
        /// <summary>
        /// Version numbers read from the schema details table.
        /// </summary>
        public int VersionMajor { get; set; }

        public int VersionMinor { get; set; }

        public string Details { get; set; }
    }
}
