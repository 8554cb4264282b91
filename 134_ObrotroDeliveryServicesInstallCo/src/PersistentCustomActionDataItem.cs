/*
 * Holds one string key/value pair as a mutable object, built empty or from both values.
 */
namespace Obrotro.DeliveryServices.InstallControllerCustomAction
{
    public class PersistentCustomActionDataItem
    {
        public string Key { get; set; }
        public string Value { get; set; }
        
        public PersistentCustomActionDataItem() { }

        /// <summary>
        /// Stores both arguments as given, with no checks, so null or empty values are kept.
        /// </summary>
        public PersistentCustomActionDataItem(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

    }
}
