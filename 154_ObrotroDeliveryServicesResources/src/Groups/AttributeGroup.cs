/*
 * A named set of attribute names; GroupManager matches the name without regard to case.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Groups
{
    public class AttributeGroup : IAttributeGroup
    {
        public string Name { get; set; }

        public IEnumerable<string> Attributes { get; set; }
    }
}
