using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    /// <summary>
    /// The resource managers embedded in each extension assembly.
    /// </summary>
    internal interface IExtensionResources : IDictionary<Assembly, IEnumerable<ResourceManager>>
    {
    }
}
