using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Groups
{
    /// <summary>
    /// Component for filtering farms.
    /// </summary>
    public interface IFarmGroupFilter
    {
        /// <summary>
        /// Tries to initialize with default data.
        /// </summary>
        /// <returns>True if the default data is loaded false otherwise.</returns>
        bool TryDefaultInitialization();

        /// <summary>
        /// Filters the farms.
        /// </summary>
        /// <param name="staticWrapper">WING static wrapper.</param>
        /// <param name="groupSids">The list of IApplicationGroup.SID.Value for the incoming user.</param>
        /// <returns>The filtered results.</returns>
        Collection<ISource> FilterFarms(IStaticWrapper staticWrapper, IEnumerable<string> groupSids);
    }
}
