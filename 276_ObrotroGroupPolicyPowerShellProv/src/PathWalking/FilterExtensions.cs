/*
 * Walks the filter part of the provider's path tree, where a filter collection splits into filter
 * types and each type splits into filter nodes. Each ResolvePath consumes the remaining path
 * elements from a shared queue and reports its own item through Utilities.Process once the queue
 * is empty. When the visitor asks to recurse, a "*" element is queued so that the same child
 * enumeration runs for every child. IsValidPath checks a path against the collection without a
 * visitor, and ConvertToPSObject turns a filter into a property bag for output.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Reflection;


namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    static internal class FilterExtensions
    {
        #region FilterCollection

        static public void ResolvePath(this FilterCollection filters, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            const string name = "Filters";

            var parent = Path.Combine(parentPath, name);

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, name, visitor, filters, name);

                if (!visitor.Recurse)
                    return;

                path.Enqueue("*");
            }

            // Only filter types whose supported versions match the visitor's are offered. Each one
            // is wrapped in a FilterType bound to this collection, so that its nodes can be found
            // later.
            var filterTypes = filters.AvailableFilters.Where(attr => visitor.SupportedVersions.Match(attr.SupportedVersions)).Select(attr => new FilterType(attr, filters));

            foreach (var filterType in path.Filter(filterTypes.Select(f => new KeyValuePair<string, FilterType>(f.Name, f))))
                filterType.ResolvePath(parent, path, visitor);
        }

        #endregion

        #region FilterType

        static public void ResolvePath(this FilterType filterType, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            var name = filterType.Name;
            var parent = Path.Combine(parentPath, name);

            if (path.Count == 0)
            {
                Utilities.Process(parentPath, name, visitor, filterType, filterType);

                if (!visitor.Recurse)
                    return;

                path.Enqueue("*");
            }

            foreach (var filterNode in path.Filter(filterType.Nodes.Select(f => new KeyValuePair<string, FilterNode>(f.Filter.Name, f))))
                filterNode.ResolvePath(parent, path, visitor);
        }

        #endregion

        #region FilterNode

        static public void ResolvePath(this FilterNode node, string parentPath, Queue<string> path, ModelVisitor visitor)
        {
            var name = node.Filter.Name;

            // With no elements left, the node is emitted and its PSObject is passed as a delegate
            // rather than built here. With one element left, the node is accepted without output.
            // Deeper paths throw DirectoryNotFoundException.
            switch (path.Count)
            {
                case 0:
                    {
                        Utilities.Process(parentPath, name, visitor, node, () => ConvertToPSObject(node.Filter));
                    }
                    break;

                case 1:
                    {
                    }
                    break;

                default:
                    throw new DirectoryNotFoundException();
            }
        }
        #endregion

        #region FilterCollection

        static public bool IsValidPath(this FilterCollection filters, VersionToken supportedVersions, Queue<string> path)
        {
            if (path.Count == 0)
                return true;

            var child = path.Dequeue();

            // The name match ignores case under the current culture, and the version test uses the
            // caller's token instead of a visitor.
            var filterTypes = filters.AvailableFilters.Where(attr => attr.Name.Equals(child, StringComparison.CurrentCultureIgnoreCase)).Where(attr => supportedVersions.Match(attr.SupportedVersions));

            // The result is true only when a matching type exists and at most one element remains
            // after it. For example, two remaining elements after the type name give false.
            return filterTypes.Any() && !(path.Count > 1);
        }

        #endregion

        #region IFilter

        static public PSObject ConvertToPSObject(this IFilter filter)
        {
            var obj = new PSObject();
            var type = filter.GetType();

            foreach(var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexer properties are skipped because GetValue with a null index list cannot
                // read them.
                if (property.GetIndexParameters().Length != 0)
                    continue;

                obj.Properties.Add(new PSNoteProperty(property.Name, property.GetValue(filter, null)));
            }

            return obj;
        }
        #endregion
    }
}
