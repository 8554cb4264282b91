/*
 * A plain settable holder for the gateway settings, filled by GallaVikSection from configuration
 * or by GallaVikSettingsParser with an empty cluster map.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

    public class GallaVikSettingsBase : IGallaVikSettings
    {
        public IDictionary<string, IGatewayCluster> Clusters { get; set; }

        public bool AllowsPasswordlessSso { get; set; }
    }
}
