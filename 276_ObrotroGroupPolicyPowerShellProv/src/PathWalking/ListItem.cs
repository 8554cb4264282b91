using System.Collections;

namespace Obrotro.GroupPolicy.PowerShellProvider.PathWalking
{
    /// <summary>
    /// Value object this is used to represent an item in a list, but it also allows later calls
    /// to act on the item itself through its one-based Index and its Value.
    /// </summary>
    public class ListItem
    {
        internal IList _list;

        private object _item;

        internal ListItem(IList list, object item)
        {
            _list = list;

            _item = item;
        }
        
        #region Index property

        /// <summary>
        /// Worked out on each read, so it follows any reordering of the list; it is 0 when the item
        /// is no longer present.
        /// </summary>
        public int Index
        {
            get { return _list.IndexOf(_item) + 1; }

            set { ListExtensions.MoveItemAction(_list, _item).Invoke(value); }
        }
        #endregion

        #region Value Property

        public object Value
        {
            get
            {
                return _item;
            }

            // Writes into the item's current slot, which becomes an insert at the front if the
            // item is no longer in the list, and then tracks the new value.
            set
            {
                _list.ReplacePSObject(ListExtensions.ExternalIndex(_list.IndexOf(_item)), value);

                _item = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view used for list elements of ignored types, so Value shows up with the element type.
    /// </summary>
    public class ListItem<T> : ListItem
    {
        internal ListItem(IList list, T item)
            :base(list, item)
        {
        }

        #region Value Property

        public new T Value
        {
            get
            {
                return (T) base.Value;
            }

            set
            {
                base.Value = value;
            }
        }
        #endregion
    }
}
