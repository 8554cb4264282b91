/*
 * Builds a FarmGroupFilter for the given farm-to-groups mapping, using its default Active
 * Directory and WING lookups.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public class FarmGroupFilterFactory : IFarmGroupFilterFactory
    {
        public IFarmGroupFilter Create(IDictionary<string, IEnumerable<string>> farmToGroupsMappings)
        {
            return new FarmGroupFilter(farmToGroupsMappings);
        }
    }
}
