using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    /// <summary>
    /// Copies list items; names are external indexes, so duplicate names never arise.
    /// </summary>
    internal class ListCopy : CopyHandler<IList, object>
    {
        public ListCopy(CopyContext context)
            : base(context)
        {
        }

        protected override object DefaultChildName(IList parent, object child)
        {
            // By default an item is appended: the index one past the current end, in external
            // form.
            return parent.Count.ExternalIndex();
        }

        protected override bool CheckForDuplicates
        {
            get
            {
                // Any index is a valid insert point, so nothing is deleted to make room.
                return false;
            }
        }

        protected override IEnumerable<object> GetChildren(IList parent)
        {
            return parent.Cast<object>();
        }

        protected override string GetChildName(IList parent, object child)
        {
            // IndexOf finds the first equal item, so equal duplicates all report the first one's
            // index.
            return parent.IndexOf(child).ExternalIndex();
        }

        protected override void Delete(IList parent, object toDelete)
        {
            parent.Remove(toDelete);
        }

        protected override IEnumerable<object> Create(object child, IList newParent, object newName)
        {
            if (child is ICloneable)
            {
                child = ((ICloneable)child).Clone();
            }

            // The name is converted back to an internal index before inserting at that position.
            newParent.InsertPSObject(newName.ToString().InternalIndex(), child);
            yield return child;
        }

        protected override object ConvertToExternalForm(object created)
        {
            return created;
        }
    }
}
