/*
 * Resolves the path level of a filter set, which has two children: "Settings" (its category tree)
 * and "Filters" (its filter collection). The "Filters" child is absent when the set is unfiltered.
 * ResolvePath either emits the set and descends into both children, or follows the child named in
 * the path. IsValidPath checks the same two names case-insensitively, and ConvertToPSObject
 * reports the set's name, description, enabled flag and priority.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    static internal class FilterSetExtensions
    {
        #region FilterSet

        public static void ResolvePath(this FilterSet filterSet, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            var name = filterSet.Name;
            var parent = Path.Combine(parentPath, name);

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, name, visitor, filterSet, () => ConvertToPSObject(filterSet));

                if (!visitor.Recurse)
                    return;

                // When recursing from the set itself, the still-empty queue is passed on. Each
                // child therefore emits itself and decides its own recursion, with settings
                // handled before filters.
                filterSet.CategoryTree.ResolvePath(parent, path, filterSet.Settings, visitor);

                if(!filterSet.IsUnfiltered)
                    filterSet.Filters.ResolvePath(parent, path, visitor);

                return;
            }

            // These are the candidate names for the next element; an unfiltered set exposes only
            // "Settings".
            var elements = filterSet.IsUnfiltered ? new[] { "Settings" } : new[] { "Filters", "Settings" };

            var items = path.Filter(elements.Select(s => new KeyValuePair<string, string>(s, s)));

            foreach (var item in items)
                if (item == "Filters")
                    filterSet.Filters.ResolvePath(parent, path, visitor);
                else
                    filterSet.CategoryTree.ResolvePath(parent, path, filterSet.Settings, visitor);
        }

        #endregion

        #region FilterSetBase

        public static bool IsValidPath(this FilterSetBase filterSet, VersionToken supportedVersions, Queue<string> path)
        {
            if (path.Count == 0)
                return true;

            var child = path.Dequeue();

            if ("Filters".Equals(child, StringComparison.CurrentCultureIgnoreCase))
                return filterSet.Filters.IsValidPath(supportedVersions, path);

            // Any name other than "Filters" or "Settings" makes the path invalid.
            return "Settings".Equals(child, StringComparison.CurrentCultureIgnoreCase) && filterSet.CategoryTree.IsValidPath(supportedVersions, path);
        }

        #endregion
        
        #region FilterSet

        public static PSObject ConvertToPSObject(this FilterSet filterSet)
        {
            // The values are read once here, so the object is a snapshot of the set at conversion
            // time.
            return new PSObject
            {
                Properties =
                {
                    new PSNoteProperty("Name", filterSet.Name),
                    new PSNoteProperty("Description", filterSet.Description),
                    new PSNoteProperty("Enabled", filterSet.Enabled),
                    new PSNoteProperty("Priority", filterSet.Priority),
                }
            };
        }

        #endregion
    }
}
