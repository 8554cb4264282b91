using System.Collections.Generic;

namespace com.obrotro.wi.config
{
    /// <summary>
    /// The optimal gateway of each farm, by farm name; a farm mapped to null has none.
    /// </summary>
    public class OptimalGatewayForFarmsConfiguration : Dictionary<string, OptimalGatewayConfiguration>
    {
        /// <summary>
        /// The key under which a launch records, in its request's operation cache, the name of the
        /// farm that the resource came from.
        /// </summary>
        public const string SourceFarmName = "OptimalGatewayForFarmsConfiguration.SourceFarmName";
    }
}
