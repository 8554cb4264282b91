/*
 * Exposes a named group and the attribute strings it holds.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Groups
{
    public interface IAttributeGroup
    {
        string Name { get; }
        IEnumerable<string> Attributes { get; }
    }
}
