using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    public partial class FarmGroupFilter
    {
        /// <summary>
        /// Whether the user's group sids and the farm's group sids share a sid; a farm without
        /// sids (null) shares none.
        /// </summary>
        private static bool IsIntersection(IEnumerable<string> groupSids, IEnumerable<string> farmSids)
        {
            return farmSids != null && groupSids.Intersect(farmSids, System.StringComparer.OrdinalIgnoreCase).Any();
        }
    }
}
