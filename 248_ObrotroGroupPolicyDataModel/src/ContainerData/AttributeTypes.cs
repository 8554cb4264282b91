/*
 * Collects the attribute types of all given schemas into one dictionary keyed by type name.
 */
namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    using System.Collections.Generic;
    using System.Linq;
    using ScriptingLib;

    internal class AttributeTypes : ReadOnlyDictionary<string, IGPFObjectType>
    {
        public AttributeTypes(IEnumerable<IGPFSchema> schemas) : base(LoadTypes(schemas)) { }

        private static Dictionary<string, IGPFObjectType> LoadTypes(IEnumerable<IGPFSchema> schemas)
        {
            // ToDictionary throws if two schemas declare attribute types with the same name.
            return
                schemas.SelectMany(s => s.AttributeTypes.Cast<IGPFObjectType>()).ToDictionary(o => o.Name);
        }
    }
}
