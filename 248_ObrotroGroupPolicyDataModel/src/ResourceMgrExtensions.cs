using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;

namespace Obrotro.GroupPolicy.DataModel
{
    internal static class ResourceMgrExtensions
    {
        /// <summary>
        /// When no manager has the text, returns the full key itself, for example "A.B.C_X".
        /// </summary>
        public static string GetString(this IEnumerable<ResourceManager> mgrs, Type prefix, string key)
        {
            return GetString(mgrs, prefix, key, prefix.FullName + "_" + key);
        }

        public static string GetString(this IEnumerable<ResourceManager> mgrs, Type prefix, string key, string defaultValue)
        {
            // Tries the namespace-qualified name first, then the short type name. For type A.B.C
            // and key "X", it looks up "A.B.C_X" and then "C_X".
            string fullName = prefix.FullName + "_" + key;
            var fromMgr = GetString(mgrs, fullName);
            if (fromMgr != null)
            {
                return fromMgr;
            }

            string shortName = prefix.Name + "_" + key;
            fromMgr = GetString(mgrs, shortName);
            if (fromMgr != null)
            {
                return fromMgr;
            }

            return defaultValue;
        }

        public static string GetCategory(this IEnumerable<ResourceManager> mgrs, string category)
        {
            string prefixed = "Category_" + category;
            var fromMgr = mgrs.GetString(prefixed);
            // A missing category yields "Category_" followed by the name.
            return fromMgr ?? prefixed;
        }

        /// <summary>
        /// Retrieves a resource from the specified resource managers, while taking into account the current UI culture.  All 
        /// given resource managers should contain the same resource names.
        /// </summary>
        /// <param name="mgrs">The list of resource managers to get the string from.</param>
        /// <param name="name">The name of the resource to retrieve.</param>
        /// <returns>The resource string</returns>
        public static string GetString(this IEnumerable<ResourceManager> mgrs, string name)
        {
            // The first manager, in sequence order, that returns a non-null value wins. Returns
            // null if none does.
            return mgrs.Select(m => new { Mgr = m, Value = m.GetString(name) }).Where(a => a.Value != null).Select(a => a.Value).FirstOrDefault();
        }
    }
}
