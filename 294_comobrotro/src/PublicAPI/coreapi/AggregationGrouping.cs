using System.Collections.Generic;


namespace PublicAPI.coreapi
{
    /// <summary>
    /// A holder with no validation. The lists and farms may be null unless the code that fills them
    /// sets them.
    /// </summary>
    public class AggregationGrouping
    {

        /// <summary>
        /// Gets and sets the name of the aggregation group which is represented
        /// by the primary farm collection.
        /// </summary>
        public string AggregationGroup { get; set; }

        /// <summary>
        /// Each entry is one collection of primary farms within the aggregation group.
        /// </summary>
        public List<FarmsCollection> PrimaryFarmCollections { get; set; }

        /// <summary>
        /// Gets and sets the backup farms used when backup of primary farms is enabled.
        /// </summary>
        public FarmsCollection BackupFarms { get; set; }
    }
}
