namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The gateway (AG basic) settings: the trusted gateway clusters, by cluster name, and whether
    /// a gateway may sign a user in without a password.
    /// </summary>
    public interface IGallaVikSettings
    {
        IDictionary<string, IGatewayCluster> Clusters { get; }

        bool AllowsPasswordlessSso { get; }
    }
}
