using System.Configuration;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// Farms that publish the same resources: the primary farms (tried in order, or in a random
    /// order when load balanced), the backup farms tried when none of those answers, and the
    /// aggregation group under which their resources are shown once.
    /// </summary>
    public class EquivalentFarmSetElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string LoadBalanceModeAttribute = "loadBalanceMode";
        private const string AggregationGroupAttribute = "aggregationGroup";
        private const string PrimaryFarmsElement = "primaryFarmRefs";
        private const string BackupFarmsElement = "backupFarmRefs";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(LoadBalanceModeAttribute, IsRequired = false, DefaultValue = LoadBalanceMode.LoadBalanced)]
        public LoadBalanceMode LoadBalanceMode
        {
            get { return (LoadBalanceMode)this[LoadBalanceModeAttribute]; }
            set { this[LoadBalanceModeAttribute] = value; }
        }

        [ConfigurationProperty(AggregationGroupAttribute, IsRequired = false, DefaultValue = "")]
        public string AggregationGroup
        {
            get { return (string)this[AggregationGroupAttribute]; }
            set { this[AggregationGroupAttribute] = value; }
        }

        [ConfigurationProperty(PrimaryFarmsElement, IsRequired = true)]
        public FarmRefElementCollection PrimaryFarmRefsElement
        {
            get { return (FarmRefElementCollection)this[PrimaryFarmsElement]; }
        }

        [ConfigurationProperty(BackupFarmsElement, IsRequired = false)]
        public FarmRefElementCollection BackupFarmRefsElement
        {
            get { return (FarmRefElementCollection)this[BackupFarmsElement]; }
        }
    }
}
