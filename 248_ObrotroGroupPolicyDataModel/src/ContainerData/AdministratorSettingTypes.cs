/*
 * Builds a read-only lookup of the administrator setting object types from every given schema,
 * keyed by namespace plus external name, where keys match case-insensitively with dots ignored.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using ScriptingLib;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    class AdministratorSettingTypes : ReadOnlyDictionary<string, IGPFObjectType>
    {
        // prevents "." from being a dividing factor of key equality
        class DotFreeComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(DotFree(x), DotFree(y));
            }

            public int GetHashCode(string obj)
            {
                // Strips dots exactly as Equals does, so keys that compare equal also hash alike;
                // "A.b" and "ab" match.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(DotFree(obj));
            }

            private static string DotFree(string s)
            {
                return s.Replace(".", string.Empty);
            }
        }
        
        public AdministratorSettingTypes(IEnumerable<IGPFSchema> schemas)
            : base(LoadTypes(schemas))
        {
        }

        private static Dictionary<string, IGPFObjectType> LoadTypes(IEnumerable<IGPFSchema> schemas)
        {
            // Namespace "X.Y" with external name "Z" gives key "XYZ"; two types yielding the same
            // dot-free, case-insensitive key make ToDictionary throw.
            return schemas.SelectMany(s => s.AdministratorSettingTypes.Cast<IGPFObjectType>()).ToDictionary(o => o.Namespace.Replace(".", string.Empty) + o.ExternalName(), new DotFreeComparer());
        }
    }
}
