namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// Converts one attribute value to and from its XML string.
    /// </summary>
    public interface IAttributeValueHandler
    {
        string ToString(object value);

        object FromString(string stringValue);
    }
}
