using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING.Farms
{
    /// <summary>
    /// The farm sets (section obrotro.deliveryservices/wing/farmsets): each a named group of the
    /// WING farm settings (FarmN, RecoveryFarmN, FarmNGroups and the farm options).
    /// </summary>
    public class FarmsetsSectionHandler : ConfigurationSection
    {
        private const string FarmsetsPropertyName = "";

        [ConfigurationProperty(FarmsetsPropertyName, IsDefaultCollection = true)]
        public FarmsetElementCollection Farmsets
        {
            get { return (FarmsetElementCollection)this[FarmsetsPropertyName]; }
        }
    }
}
