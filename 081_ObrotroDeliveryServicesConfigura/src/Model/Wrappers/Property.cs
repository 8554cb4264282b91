/*
 * A name-value pair, the type GetPSProperty returns for a named property.
 */
namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class Property
    {
        public string Name
        {
            get;
            set;
        }

        public object Value
        {
            get;
            set;
        }
    }
}
