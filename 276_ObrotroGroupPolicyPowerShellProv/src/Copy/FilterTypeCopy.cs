/*
 * Copies or moves filter nodes into a FilterType, which groups the nodes of one filter attribute
 * inside a larger collection. Nodes are read from the type's Nodes, but they are added to and
 * removed from its ParentCollection. A copy is the node from BeginEdit, renamed to the destination
 * name.
 */
using System.Collections.Generic;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;
using Obrotro.GroupPolicy.PowerShellProvider.Resources;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal class FilterTypeCopy : CopyHandler<FilterType, FilterNode>
    {
        public FilterTypeCopy(CopyContext context)
            : base(context)
        {
        }

        protected override bool ValidateChild(FilterType source, FilterNode child, object newName, FilterType newParent)
        {
            // A node may only go under a type with the same attribute name, so a filter cannot
            // change type by being copied. A mismatch writes a non-terminating error and stops the
            // copy.
            if (newParent.Attribute.Name != child.Attribute.Name)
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

        protected override IEnumerable<FilterNode> GetChildren(FilterType parent)
        {
            return parent.Nodes;
        }

        protected override string GetChildName(FilterType parent, FilterNode child)
        {
            return child.Filter.Name;
        }

        protected override void Delete(FilterType parent, FilterNode toDelete)
        {
            // Removal goes through the owning collection, since the FilterType only groups nodes
            // held there.
            parent.ParentCollection.Remove(toDelete);
        }

        protected override IEnumerable<FilterNode> Create(FilterNode child, FilterType newParent, object newName)
        {
            var copy = child.BeginEdit();
            copy.Filter.Name = newName.ToString();
            // Added to the owning collection rather than to the type's Nodes.
            newParent.ParentCollection.Add(copy.Filter);

            yield return copy;
        }

        protected override object ConvertToExternalForm(FilterNode created)
        {
            // Created nodes reach the pipeline as PowerShell objects.
            return created.Filter.ConvertToPSObject();
        }
    }
}
