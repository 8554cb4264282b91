using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    /// <summary>
    /// Selects filters in the Obrotro.GroupPolicy.Filters.dll library and
    /// returns them as a unique set that can be used as a lookup when
    /// constructing policy filters.
    /// </summary>
    internal class FilterTypes
        : ReadOnlyDictionary<Type, FilterAttribute>
    {
        internal FilterTypes()
            : this(LoadTypes())
        {
        }

        protected FilterTypes(Dictionary<Type, FilterAttribute> types)
            : base(types)
        {
        }

        /// <summary>
        /// Creates a unique set of filter types that based on the attribute
        /// FilterAttribute applied to the types in Obrotro.GroupPolicy.Filters.dll
        /// </summary>
        private static Dictionary<Type, FilterAttribute> LoadTypes()
        {
            // Only exported types of the assembly holding IFilter that carry FilterAttribute
            // directly (not inherited) are used.
            var types
                = from type in typeof(IFilter).Assembly.GetExportedTypes()
                  from attribute in type.GetCustomAttributes(typeof(FilterAttribute), false).Cast<FilterAttribute>()
                  select new { type, attribute };

            // A type with several FilterAttribute instances would throw on the duplicate key here.
            return types.ToDictionary(f => f.type, f => f.attribute);
        }
    }
}
