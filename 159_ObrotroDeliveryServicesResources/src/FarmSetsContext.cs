/*
 * Plain holder for a provider engine, its source farms and the equivalent farm set configuration,
 * with no behaviour.
 */
using System.Collections.Generic;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class FarmSetsContext
    {
        public IProvider Engine { get; set; }

        public List<ISource> Farms { get; set; }

        public List<EquivalentFarmSetElement> EquivalentFarmSetElements { get; set; }
    }
}
