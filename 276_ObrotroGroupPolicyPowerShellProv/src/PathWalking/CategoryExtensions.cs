/*
 * Walks a category tree along a queue of path segments. ResolvePath consumes the queue while
 * descending. When the queue is empty, the current category itself goes to the visitor, and if the
 * visitor asks for recursion a "*" segment is queued so the children are walked next. Children are
 * subcategories, then settings, each group sorted by name and limited to the visitor's supported
 * versions. Hidden legacy entries are walked only when IncludeHidden is set; otherwise their names
 * are passed to the filter. Settings reach the visitor through their instance in the supplied
 * dictionary. IsValidPath checks that a path names an existing, version-supported chain of
 * categories and settings.
 */
#region usings

using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.DataModel;

#endregion

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    internal static class CategoryExtensions
    {
        #region Methods

        public static void ResolvePath(this CategoryTree category, string parentPath, Queue<string> path, IDictionary<SettingDefinition, SettingInstance> instances, ModelVisitor visitor)
        {
            // A category with no name appears in paths as the Settings element.
            string categoryName = string.IsNullOrEmpty(category.Name) ? PathElements.Settings : category.Name;
            // Children are addressed under this path, while the category itself is processed under
            // parentPath.
            string newParentPath = Path.Combine(parentPath, categoryName);

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, categoryName, visitor, category, categoryName);
                if (!visitor.Recurse)
                {
                    return;
                }
                else
                {
                    // Queues a "*" segment so the child walk below runs on a wildcard rather than
                    // on an empty path.
                    path.Enqueue("*");
                }
            }

            var subcategories = from c in category.Subcategories where visitor.SupportedVersions.Match(c.SupportedVersions) select new KeyValuePair<string, object>(c.Name, c);
            var settings = from s in category.Settings where visitor.SupportedVersions.Match(s.SupportedVersions) select new KeyValuePair<string, object>(s.Name, s);
            string[] legacyItems;
            if (visitor.IncludeHidden)
            {
                subcategories = subcategories.Concat(from c in category.LegacySubcategories where visitor.SupportedVersions.Match(c.LegacySupportedVersions) select new KeyValuePair<string, object>(c.Name, c));
                // Legacy settings are name/definition pairs, so the whole KeyValuePair is kept as
                // the item and is told apart from plain settings by the type tests below.
                settings = settings.Concat(from p in category.LegacySettings where visitor.SupportedVersions.Match(p.Value.SupportedVersions) select new KeyValuePair<string, object>(p.Key, p));
                // When legacy entries are walked nothing is hidden, so the list given to the
                // filter is empty.
                legacyItems = new string[0];
            }
            else
            {
                legacyItems = category.LegacySubcategories.Select(c => c.Name).Concat(category.LegacySettings.Keys).ToArray();
            }

            // Subcategories always come before settings; each group is sorted by name on its own.
            var items = subcategories.OrderBy(p => p.Key)
                .Concat(settings.OrderBy(p => p.Key));
            // The filter gets the remaining path, the name/object pairs and the legacy names, and
            // yields the objects to walk.
            foreach (object entry in Utilities.Filter<object>(path, items, legacyItems))
            {
                if (entry is CategoryTree)
                {
                    (entry as CategoryTree).ResolvePath(newParentPath, path, instances, visitor);
                }
                if (entry is SettingDefinition)
                {
                    // A setting with no instance in the dictionary is skipped silently.
                    if (instances.TryGetValue(entry as SettingDefinition, out SettingInstance instance))
                    {
                        instance.ResolvePath(newParentPath, (entry as SettingDefinition).Name, path, visitor);
                    }
                }
                // Matches the legacy pairs built above. The instance is looked up by the
                // definition, but the path uses the pair's key rather than the definition's name.
                if (entry is KeyValuePair<string, SettingDefinition>?)
                {
                    var pair = (KeyValuePair<string, SettingDefinition>?)entry;
                    if (instances.TryGetValue(pair.Value.Value, out SettingInstance instance))
                    {
                        instance.ResolvePath(newParentPath, pair.Value.Key, path, visitor);
                    }
                }
            }
        }

        public static bool IsValidPath(this CategoryTree node, Obrotro.GroupPolicy.Utilities.VersionToken supportedVersions, Queue<string> path)
        {
            if (!supportedVersions.Match(node.SupportedVersions))
            {
                return false;
            }

            if (path.Count == 0)
            {
                return true;
            }

            string child = path.Dequeue();
            // Names compare case-insensitively in the current culture, and a subcategory is tried
            // before a setting of the same name. SingleOrDefault throws if two subcategories share
            // a name.
            var subcategory = node.Subcategories.SingleOrDefault(s => s.Name.Equals(child, StringComparison.CurrentCultureIgnoreCase));
            if (subcategory != null)
            {
                return subcategory.IsValidPath(supportedVersions, path);
            }

            var setting = node.Settings.SingleOrDefault(s => s.Name.Equals(child, StringComparison.CurrentCultureIgnoreCase));
            // A name that is neither a subcategory nor a setting yields false; otherwise the
            // setting checks the rest of the queue.
            return setting != null && setting.IsValidPath(supportedVersions, path);
        }

        #endregion
    }
}
