using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    /// <summary>
    /// Factory component for creating a IFarmGroupFilter.
    /// </summary>
    public interface IFarmGroupFilterFactory
    {
        /// <summary>
        /// Creates an instance of IFarmGroupFilter.
        /// </summary>
        /// <param name="farmToGroupsMappings">The farm to AD groupsMappings.</param>
        /// <returns>A new instance of IFarmGroupFilter.</returns>
        IFarmGroupFilter Create(IDictionary<string, IEnumerable<string>> farmToGroupsMappings);
    }
}
