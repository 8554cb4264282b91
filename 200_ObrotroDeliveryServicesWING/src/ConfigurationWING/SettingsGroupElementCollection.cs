/*
 * Keys settings groups of one element type by name, read as settingsGroup elements in a basic map.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Configuration.WING
{
    /// <summary>
    /// Settings groups keyed by name; an unknown name gives null.
    /// </summary>
    public class SettingsGroupElementCollection<TElement> : ConfigurationElementCollection<string, TElement>
        where TElement : SettingsGroupElement, new()
    {
        public new TElement this[string name]
        {
            // BaseGet returns null for a key it does not hold, and casting null to TElement
            // succeeds, so callers get null and must check for it.
            get { return (TElement)BaseGet(name); }
        }

        protected override string ElementName
        {
            get { return "settingsGroup"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }
    }
}
