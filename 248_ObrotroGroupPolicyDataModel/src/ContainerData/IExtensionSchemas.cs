using System.Collections.Generic;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    /// <summary>
    /// The schema streams (".gpfx" resources) of the extension assemblies.
    /// </summary>
    internal interface IExtensionSchemas : IEnumerable<ComStream>
    {
    }
}
