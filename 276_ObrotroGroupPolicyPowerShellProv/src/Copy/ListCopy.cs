/*
 * Copies or moves items within or between IList containers, where a child's name is its position
 * written by ExternalIndex. Create inserts the copy at the index parsed from the destination name
 * and stores the list and a move action in fields; Delete uses these when the original is removed
 * from that same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.PowerShellProvider.PathWalking;

namespace Obrotro.GroupPolicy.PowerShellProvider.Copy
{
    internal class ListCopy : CopyHandler<IList, object>
    {
        /// <summary>
        /// Set by Create and read by the Delete that follows it in the same loop pass, so Create
        /// must run first.
        /// </summary>
        private IList _insertedInto;
        private Action _placeInserted;

        public ListCopy(CopyContext context)
            : base(context)
        {
        }

        protected override object DefaultChildName(IList parent, object child)
        {
            // The current count as the name places the copy after the last item.
            return parent.Count.ExternalIndex();
        }

        protected override bool CheckForDuplicates
        {
            get
            {
                // Names are positions, and inserting shifts items instead of overwriting them, so
                // there is never a duplicate to remove.
                return false;
            }
        }

        protected override IEnumerable<object> GetChildren(IList parent)
        {
            return parent.Cast<object>();
        }

        protected override string GetChildName(IList parent, object child)
        {
            // IndexOf gives the first equal item, so equal items share a name.
            return parent.IndexOf(child).ExternalIndex();
        }

        protected override void Delete(IList parent, object toDelete)
        {
            parent.Remove(toDelete);
            if (parent == _insertedInto)
            {
                // A move within one list: the copy went in first, so it is now moved as its Index
                // setter moves an item, to the given index of the list without the original.
                _placeInserted();
            }
        }

        protected override IEnumerable<object> Create(object child, IList newParent, object newName)
        {
            if (child is ICloneable)
            {
                child = ((ICloneable)child).Clone();
            }

            // InternalIndex turns the name back into the index passed to InsertPSObject.
            int index = newName.ToString().InternalIndex();
            newParent.InsertPSObject(index, child);
            _insertedInto = newParent;
            // The action is captured with the copy and its index for Delete to run once the
            // original is gone.
            _placeInserted = () => ListExtensions.MoveItemAction(newParent, child)(index + 1);
            yield return child;
        }

        protected override object ConvertToExternalForm(object created)
        {
            return created;
        }
    }
}
