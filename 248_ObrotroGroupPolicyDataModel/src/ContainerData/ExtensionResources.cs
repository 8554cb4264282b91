namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Resources;

    // This class maps a (user extension) assembly to IEnumerable<ResourceManager>, which managing resources which are 
    // embedded in the assembly. The enumerable contains at most one item as usually, one resource will be embedded 
    // one assembly. 
    internal class ExtensionResources : ReadOnlyDictionary<Assembly, IEnumerable<ResourceManager>>, IExtensionResources
    {
        internal ExtensionResources(ExtensionAssemblies assemblies)
            : base(LoadResources(assemblies))
        {
        }

        /// <summary>
        /// An assembly with no embedded ".resources" still gets an entry, mapped to an empty
        /// sequence.
        /// </summary>
        private static Dictionary<Assembly, IEnumerable<ResourceManager>> LoadResources(ExtensionAssemblies assemblies)
        {
            // Map each assembly to a tuple of asm and a collection of resource managers
            return
                assemblies.Select(
                    asm =>
                    new { asm, mgrs = (from name in asm.GetManifestResourceNames()
                                       where name.EndsWith(
                                               ".resources", 
                                               System.StringComparison.OrdinalIgnoreCase)
                                       select new ResourceManager(
                                               name.Remove(name.Length - ".resources".Length), 
                                               asm) { IgnoreCase = true }) }).ToDictionary(p => p.asm, p => p.mgrs);
        }
    }
}
