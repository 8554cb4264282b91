/*
 * Copies or moves filter nodes between FilterCollection containers. A copy is the node returned by
 * BeginEdit, with its filter renamed to the destination name and added to the destination
 * collection; created nodes are reported as PowerShell objects.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;
using Obrotro.GroupPolicy.PowerShellProvider.Resources;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal class FilterCopy : CopyHandler<FilterCollection, FilterNode>
    {
        public FilterCopy(CopyContext context)
            : base(context)
        {
        }

        protected override bool ValidateChild(FilterCollection source, FilterNode child, object newName, FilterCollection newParent)
        {
            // The destination must offer the node's filter type among its AvailableFilters.
            // Otherwise a non-terminating error is written and the copy stops.
            if (!newParent.AvailableFilters.Select(a => a.Name).Contains(child.Attribute.Name))
            {
                Context.Provider.WriteError(new System.Management.Automation.ErrorRecord(
                    new System.ArgumentException(
                        Strings.ErrorCopyInvalidFilterType(child.Attribute.LocalizedName)),
                    "InvalidFilterType",
                    System.Management.Automation.ErrorCategory.InvalidArgument,
                    child.Filter));
                return false;
            }

            return true;
        }

        protected override IEnumerable<FilterNode> GetChildren(FilterCollection parent)
        {
            // The collection itself enumerates its nodes, so every node is a candidate child.
            return parent;
        }

        protected override string GetChildName(FilterCollection parent, FilterNode child)
        {
            return child.Filter.Name;
        }

        protected override void Delete(FilterCollection parent, FilterNode toDelete)
        {
            // Removal is done by node, which is what a move relies on.
            parent.Remove(toDelete);
        }

        protected override IEnumerable<FilterNode> Create(FilterNode child, FilterCollection newParent, object newName)
        {
            var copy = child.BeginEdit();
            copy.Filter.Name = newName.ToString();
            // The renamed filter is what joins the destination, not the node itself.
            newParent.Add(copy.Filter);

            yield return copy;
        }

        protected override object ConvertToExternalForm(FilterNode created)
        {
            // Converted so the pipeline receives a PowerShell object rather than the internal
            // node.
            return created.Filter.ConvertToPSObject();
        }
    }
}
