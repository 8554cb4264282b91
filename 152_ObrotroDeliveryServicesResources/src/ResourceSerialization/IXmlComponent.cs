using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// A set of element and attribute mappings registered with ResourcesSerialization.
    /// </summary>
    public interface IXmlComponent
    {
        List<ElementHandlerInfo> GetElementHandlers();

        List<AttributeHandlerInfo> GetAttributeHandlers();
    }
}
