using System.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// One string of a list, as &lt;add value="..."/&gt;.
    /// </summary>
    public class ValueElement : ConfigurationElement
    {
        private const string ValueAttribute = "value";

        [ConfigurationProperty(ValueAttribute, IsRequired = true, IsKey = true)]
        public string Value
        {
            get { return this[ValueAttribute] as string; }
            set { this[ValueAttribute] = value; }
        }
    }
}
