/*
 * A name and value pair; both are fixed by the constructor because the setters are private.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class OtherDetailAddress
    {
        public OtherDetailAddress( string name, string value )
        {
            Name = name;
            Value = value;
        }

        public string Name { private set; get; }

        public string Value { private set; get; }
    }
}
