using System.Configuration;

namespace Obrotro.DeliveryServices.Configuration.WING.Farms
{
    /// <summary>
    /// The farm sets, <c>&lt;farmset name="..."&gt;</c> each, keyed by name.
    /// </summary>
    [ConfigurationCollection(typeof(SettingsGroupElement), AddItemName = "farmset", CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class FarmsetElementCollection : SettingsGroupElementCollection<SettingsGroupElement>
    {
        protected override string ElementName
        {
            get { return "farmset"; }
        }
    }
}
