using System.Collections.Generic;
using com.obrotro.wing.core;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Farms that stand in for one another, and whether they are tried in their order or in a
    /// random one.
    /// </summary>
    public class FarmsCollection
    {
        public LoadBalanceMode LoadBalanceMode { get; set; }

        public List<IProvider> Farms { get; set; }
    }
}
