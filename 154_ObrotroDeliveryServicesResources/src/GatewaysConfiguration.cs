/*
 * Holds a list of gateway configurations and a token consistency flag.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wi.config;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class GatewaysConfiguration
    {
        public GatewaysConfiguration() : this( new GatewayConfiguration[0] )
        { }

        public GatewaysConfiguration( IEnumerable<GatewayConfiguration> gateways )
        {
            // ToList copies the input, so later changes to the source sequence do not show here; a
            // null sequence throws.
            Gateways = gateways.ToList();
        }

        public bool RequireTokenConsistency { get; set; }

        public List<GatewayConfiguration> Gateways { get; private set; }
    }
}
