using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// A reference to a farm by its name.
    /// </summary>
    public class FarmRefElement : ConfigurationElement
    {
        private const string NameAttribute = "name";

        [ConfigurationProperty(NameAttribute, IsRequired = true, IsKey = true)]
        public string FarmName
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }
    }
}
