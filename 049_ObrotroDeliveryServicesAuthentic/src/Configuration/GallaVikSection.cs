/*
 * Maps the gallaVik configuration section: the passwordless sign-in flag, which defaults to false,
 * and the collection of gateway cluster elements. GallaVikSettings turns these into the
 * IGallaVikSettings object that the parser hands out, with clusters keyed by name. It converts
 * each cluster element through ToGatewayCluster and keeps the result, so the conversion runs once
 * per section instance.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System.Configuration;
    using System.Linq;

    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

    /// <summary>
    /// &lt;gallaVik allowsPasswordlessSso="false"&gt;&lt;clusters&gt;&lt;add name="…" ignoreFailedEndpointDuration="00:01:00"&gt;
    /// &lt;members&gt;&lt;add name="…" address="…"/&gt;&lt;/members&gt;&lt;webServices&gt;&lt;add uri="…"/&gt;&lt;/webServices&gt;
    /// &lt;/add&gt;&lt;/clusters&gt;&lt;/gallaVik&gt;: the gateway clusters that are trusted and their callback web services.
    /// </summary>
    public class GallaVikSection : ConfigurationSection
    {
        public const string AllowsPasswordlessSsoAttribute = "allowsPasswordlessSso";

        public const string ClustersElement = "clusters";

        /// <summary>
        /// Built on the first read of GallaVikSettings and returned from then on, so later changes
        /// to this section's properties are not reflected in it.
        /// </summary>
        private IGallaVikSettings settings;

        [ConfigurationProperty(AllowsPasswordlessSsoAttribute, IsRequired = false, DefaultValue = false)]
        public bool AllowsPasswordlessSso
        {
            get { return (bool)this[AllowsPasswordlessSsoAttribute]; }
            set { this[AllowsPasswordlessSsoAttribute] = value; }
        }

        [ConfigurationProperty(ClustersElement, IsRequired = false)]
        public GatewayClusterElementCollection Clusters
        {
            get { return (GatewayClusterElementCollection)this[ClustersElement]; }
        }

        public IGallaVikSettings GallaVikSettings
        {
            get
            {
                // Clusters are keyed by their Name, so two clusters with the same name would make
                // ToDictionary throw.
                return this.settings ?? (this.settings = new GallaVikSettingsBase
                    {
                        AllowsPasswordlessSso = this.AllowsPasswordlessSso,
                        Clusters = this.Clusters.Entries().ToDictionary(cluster => cluster.Name, cluster => cluster.ToGatewayCluster())
                    });
            }
        }
    }
}
