using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Obrotro.Console.Common;

namespace Obrotro.Console.Common.StateManagement
{
    /// <summary>
    /// This is a property that contains a list of items and can be committed and restored as a unit.
    /// This class publishes added and removed collections so consumers of the model
    /// can act on the changed with per-item granularity instead of examining all the changed items.
    /// The editing key is Editable.
    /// This class is not thread safe.
    /// </summary>
    /// <typeparam name="TItemType">The type of the list items.</typeparam>
    public class EditableCollectionProperty<TItemType>
    {
        /// <summary>
        /// While false, the next GetValue(Editable) replaces the editable collection with a fresh
        /// copy of the base.
        /// </summary>
        private bool _editableValueCreated;
        private event EventHandler<EventArgs> _changesCommitted;

        /// <summary>A collection of items that have been added.</summary>
        public IEnumerable<TItemType> AddedItems
        {
            get { return _addedItems; }
        }

        /// <summary>A collection of items that have been removed.</summary>
        public IEnumerable<TItemType> RemovedItems
        {
            get { return _removedItems; }
        }

        /// <summary>Change notification.</summary>
        public event EventHandler<EventArgs> ChangesCommitted
        {
            add { _changesCommitted += value;}
            remove { _changesCommitted -= value; }
        }

        /// <summary>Whether or not the editable value has been changed since last commit.</summary>
        public bool IsStale
        {
            // Both sets are recomputed on every change to the editable collection, so this
            // reflects the current diff.
            get { return AddedItems.Count() != 0 || RemovedItems.Count() != 0; }
        }

        /// <summary>Commit changes made to the editable collection back to the base version.</summary>
        public void CommitChanges()
        {
            // The base becomes a separate copy, so later edits to the editable collection do not
            // reach it.
            _baseCollection = new ObservableCollection<TItemType>(_editableCollection);
            _addedItems.Clear();
            _removedItems.Clear();
            // The next GetValue(Editable) hands out a new collection instance rather than the one
            // edited so far.
            _editableValueCreated = false;
            // Raised after both sets are cleared, so handlers see IsStale false and empty
            // AddedItems and RemovedItems.
            OnChangesCommitted(EventArgs.Empty);
        }

        /// <summary>Discard all changed to the editable collection, returning the editable collection to the base version.</summary>
        public void DiscardChanges()
        {
            _editableCollection.CollectionChanged -= editableCollectionCollectionChanged;
            // Editable now points at the base instance itself, unsubscribed; because the flag is
            // reset, the next GetValue(Editable) copies it before any edit.
            _editableCollection = _baseCollection;
            _addedItems.Clear();
            _removedItems.Clear();
            _editableValueCreated = false;
        }

        /// <summary>
        /// Allows getting either the base (original) or editable values that were placed in this object.
        /// If the PropertyValueType.Editable value is requested, but the editable value has nod been created yet,
        /// this method will make a copy of the base value for use as the editable value.
        /// </summary>
        /// <param name="propertyValueType">The property value type (base and editable).</param>
        /// <returns>The desired property value.</returns>
        public ObservableCollection<TItemType> GetValue(PropertyValueType propertyValueType)
        {
            if (propertyValueType == PropertyValueType.Editable && !_editableValueCreated)
            {
                PrepareEditableCollection();
            }

            // Any value other than Base returns the editable collection.
            switch (propertyValueType)
            {
                case PropertyValueType.Base:
                    return _baseCollection;

                default:
                    return _editableCollection;
            }
        }

        /// <summary>
        /// Allows setting the base (original) or editable values that were placed in this object.
        /// If the PropertyValueType.Base is used, both the base and Editable values are re-baselined to match the new base value.
        /// </summary>
        /// <param name="value">The value to set.</param>
        /// <param name="propertyType">The property value type (base and editable).</param>
        public void SetValue(IEnumerable<TItemType> value, PropertyValueType propertyType)
        {
            // Detaching first means edits to a previously handed-out instance no longer alter the
            // added and removed sets.
            _editableCollection.CollectionChanged -= editableCollectionCollectionChanged;
            _editableCollection = new ObservableCollection<TItemType>(value);
            _editableCollection.CollectionChanged += editableCollectionCollectionChanged;

            switch (propertyType)
            {
                case PropertyValueType.Base:
                    // value is enumerated a second time here, giving base and editable separate
                    // collections.
                    _baseCollection = new ObservableCollection<TItemType>(value);
                    _addedItems.Clear();
                    _removedItems.Clear();
                    break;

                default:
                    _editableValueCreated = true;
                    SyncAddedRemovedItems();
                    break;
            }
        }

        /// <summary>
        /// A set-based diff that ignores order and duplicates: base {a, b} and editable {b, c, c}
        /// give added {c} and removed {a}; reordering reports nothing.
        /// </summary>
        private void SyncAddedRemovedItems()
        {
            _addedItems.Clear();
            _removedItems.Clear();
            var baseItems = new HashSet<TItemType>(_baseCollection);
            var editableItems = new HashSet<TItemType>(_editableCollection);

            foreach (var item in _editableCollection)
            {
                if (!baseItems.Contains(item))
                {
                    _addedItems.Add(item);
                }
            }

            foreach (var item in _baseCollection)
            {
                if (!editableItems.Contains(item))
                {
                    _removedItems.Add(item);
                }
            }
        }

        // Whenever the editable collection changes, the added and removed items are recomputed
        // by comparing it against the base collection.
        private void editableCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncAddedRemovedItems();
        }

        private void PrepareEditableCollection()
        {
            _editableCollection.CollectionChanged -= editableCollectionCollectionChanged;
            // A copy, so edits made through the editable collection never touch the base.
            _editableCollection = new ObservableCollection<TItemType>(_baseCollection);
            _editableCollection.CollectionChanged += editableCollectionCollectionChanged;
            _editableValueCreated = true;
        }

        private ObservableCollection<TItemType> _baseCollection = new ObservableCollection<TItemType>();
        private ObservableCollection<TItemType> _editableCollection = new ObservableCollection<TItemType>();
        private readonly HashSet<TItemType> _addedItems = new HashSet<TItemType>();
        private readonly HashSet<TItemType> _removedItems = new HashSet<TItemType>();

        private void OnChangesCommitted(EventArgs e)
        {
            var handler = _changesCommitted;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
