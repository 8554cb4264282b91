using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Obrotro.Console.CommonControls.ListSynchronizer;

namespace Obrotro.Console.CommonControls.ListControls
{
    /// <summary>
    /// Support checked, ViewModelChange and Enable logic for Obrotro ListBox/GridView integration
    /// </summary>
    internal class ListSupport : IDisposable
    {
        /// <summary>
        /// Keep track of all the listenter
        /// </summary>
        private readonly HashSet<ViewModelBase> _viewModelChangeListenedTo = new HashSet<ViewModelBase>();

        /// <summary>
        /// Failure token so we don't need recurrsive events
        /// </summary>
        private bool _updatingHeaderCheckBox;

        /// <summary>
        /// Failure token so we don't need recurrsive events
        /// </summary>
        private bool _updatingItemCheckBox;

        /// <summary>
        /// Failure token so we don't need recurrsive events
        /// </summary>
        private bool _updatingCheckItems;

        /// <summary>
        /// Keep the order synchronised for select and checked items
        /// </summary>
        private CollectionSynchronizer _collectionSynchronizer;

        /// <summary>
        /// The control whose Items, CheckedItems, SelectedItems and header check box this helper
        /// reads and writes. Every handler uses it without a null check.
        /// </summary>
        private readonly IObrotroListControl _listControl;

        public ListSupport(IObrotroListControl listControl)
        {
            // Rejected here because no handler checks it for null later.
            if (listControl == null)
            {
                throw new ArgumentNullException("listControl");
            }
            _listControl = listControl;
        }

        /// <summary>
        /// Toggle the selected items to be checked or unchecked
        /// </summary>
        /// <param name="selection"></param>
        public static void ToggleSelectedItemsCheckedState(IEnumerable selection)
        {
            // The first enabled item decides one state for the whole selection, so mixed
            // selections become uniform. For example, [unchecked, checked, disabled] checks the
            // first two and leaves the disabled one alone. An empty selection, or one with only
            // disabled items, changes nothing.
            bool firstItemExamined = false;
            bool desiredState = false;
            // Drop all the selected items that aren't enabled
            foreach (ViewModelBase itemToToggle in selection.OfType<ViewModelBase>().Where(vmb => vmb.IsEnabled))
            {
                // Just toggle each selected element - well look at the first one and take the inverse state
                if (!firstItemExamined)
                {
                    // Only false flips to true. A null (indeterminate) first item counts as
                    // checked, so the whole selection is unchecked.
                    desiredState = itemToToggle.IsChecked == false ? true : false;
                    firstItemExamined = true;
                }
                // Mark the item as needing a change
                itemToToggle.IsChecked = desiredState;
            }
        }

        /// <summary>
        /// Header has changed - so do all the children
        /// </summary>
        internal void OnHeaderCheckedChanged()
        {
            // The header changed because UpdateHeaderChecked recomputed it, not because the user
            // clicked it. Pushing that value back would uncheck every item whenever the header
            // goes indeterminate.
            if (_updatingItemCheckBox)
            {
                return;
            }
            // Stops ItemIsCheckedChanged from recomputing the header for each item. CheckedItems
            // is still updated for each one.
            _updatingHeaderCheckBox = true;
            // An indeterminate (null) header is applied as unchecked.
            bool valueToApply = _listControl.IsHeaderChecked == true ? true : false;
            // Every item must be a ViewModelBase. Cast throws on any other type, whereas OfType
            // elsewhere skips them.
            foreach (ViewModelBase item in _listControl.Items.Cast<ViewModelBase>())
            {
                // Disabled items keep whatever state they had.
                if (!item.IsEnabled)
                {
                    continue;
                }
                item.IsChecked = valueToApply;
            }
            _updatingHeaderCheckBox = false;
        }

        /// <summary>
        /// Internal handling of the add/remove/new of checked items
        /// <remarks>
        /// This is not to be exposed outside of this class
        /// </remarks>
        /// </summary>
        internal void OnCheckedItemsCollectionChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Old listeners are torn down only when the old value raised change notifications.
            var oldValue = e.OldValue as INotifyCollectionChanged;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= OnCheckItemsChanged;
                RemoveAllListeners();
            }
            // Reads the collection from the control rather than from the event args. Re-attaching
            // to all current Items also adds items that are already checked.
            var newValue = _listControl.CheckedItems as INotifyCollectionChanged;
            if (newValue != null)
            {
                newValue.CollectionChanged += OnCheckItemsChanged;
                AddListeners(_listControl.Items);
            }
        }

        /// <summary>
        /// While just below the values have changed
        /// </summary>
        private void OnCheckItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made by AddItemToCheckedItems and RemovedItemFromCheckedItems arrive here
            // and are ignored.
            if (_updatingCheckItems)
            {
                return;
            }
        }

        private void ItemIsCheckedChanged(object sender, EventArgs e)
        {
            // Only ViewModelBase items are subscribed in AddListeners, so any other sender means
            // the handler was attached elsewhere.
            ViewModelBase viewModelBase = sender as ViewModelBase;
            if (viewModelBase == null)
            {
                throw new ArgumentException("Can only be fired from a ViewModelBase", "sender");
            }
            // this is done because the grid/list could be checked by default - causing null exception.
            if (_listControl.CheckedItems == null)
            {
                return;
            }
            // No change if the item is not enabled
            if (!viewModelBase.IsEnabled)
            {
                // A disabled item's check change touches neither CheckedItems nor the header.
                return;
            }
            // Update the list
            if (viewModelBase.IsChecked == true)
            {
                AddItemToCheckedItems(viewModelBase);
            }
            else
            {
                RemovedItemFromCheckedItems(viewModelBase);
            }
            // During a header-driven bulk update the header already holds the user's value, so it
            // is not recomputed for each item.
            if (_updatingHeaderCheckBox)
            {
                return;
            }
            UpdateHeaderChecked();
        }

        /// <summary>
        /// Enabling a checked item puts it back in CheckedItems. Disabling it removes it from
        /// CheckedItems but leaves its IsChecked value as it is.
        /// </summary>
        private void ItemIsEnabledChanged(object sender, EventArgs e)
        {
            ViewModelBase viewModelBase = sender as ViewModelBase;
            if (viewModelBase == null)
            {
                throw new ArgumentException("Can only be fired from a ViewModelBase", "sender");
            }
            // this is done because the grid/list could be checked by default - causing null exception.
            if (_listControl.CheckedItems == null)
            {
                return;
            }
            if (viewModelBase.IsEnabled)
            {
                // Just readd this to the checked list if it wasn't checked before - otherwise id could be dangling
                if (viewModelBase.IsChecked == true)
                {
                    AddItemToCheckedItems(viewModelBase);
                }
            }
            else
            {
                // If the item is checked - then uncheck it - up to the 
                // derived control to stop the "IsChecked" being set to true
                if (viewModelBase.IsChecked == true)
                {
                    // IsChecked stays true, so re-enabling the item adds it back.
                    RemovedItemFromCheckedItems(viewModelBase);
                }
            }
            // The set of enabled items changed, so the header's tri-state is recomputed.
            UpdateHeaderChecked();
        }

        /// <summary>
        /// This is really for internal communication - in the WPF structure
        /// </summary>
        private void UpdateHeaderChecked()
        {
            // this is done because the grid/list could be checked by default - causing null exception.
            if (_listControl.CheckedItems == null)
            {
                return;
            }
            // Prevents OnHeaderCheckedChanged from applying this computed value back to the items.
            _updatingItemCheckBox = true;
            // Only tracked, enabled items count. For example, 3 enabled items with 2 checked gives
            // null, and all 3 checked gives true. With no enabled items the count is 0 and the
            // header becomes false.
            var interestingViewModels = _viewModelChangeListenedTo.Where(vm => vm.IsEnabled).ToList();
            // A null IsChecked counts as checked here.
            var checkedStates = interestingViewModels.Count(vm => vm.IsChecked != false);
            // Zero would mean no checked items
            if (checkedStates == 0)
            {
                _listControl.IsHeaderChecked = false;
                // Tests if they all of the checkable items are actually checked
            }
            else if (checkedStates == interestingViewModels.Count)
            {
                _listControl.IsHeaderChecked = true;
            }
            else
            {
                _listControl.IsHeaderChecked = null;
            }
            _updatingItemCheckBox = false;
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move and other actions leave membership unchanged, so they need no listener work.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddListeners(e.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveListeners(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    AddListeners(e.NewItems);
                    RemoveListeners(e.OldItems);
                    break;
                // need to recrawl all the existing 
                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no item lists, so listeners are rebuilt from the control's
                    // current Items.
                    RemoveAllListeners();
                    AddListeners(_listControl.Items);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// removes all the listeners of attached items
        /// </summary>
        private void RemoveAllListeners()
        {
            // Untie the event - any adds or removes will be ignored because they won't be listen too
            foreach (ViewModelBase item in _viewModelChangeListenedTo)
            {
                // Dropping a listener also takes the item out of CheckedItems.
                item.IsCheckedChangedViaProperty -= ItemIsCheckedChanged;
                item.IsEnabledChanged -= ItemIsEnabledChanged;
                RemovedItemFromCheckedItems(item);
            }
            // Cleared after the loop because changing a HashSet while enumerating it throws.
            _viewModelChangeListenedTo.Clear();
            UpdateHeaderChecked();
        }

        private void AddListeners(IList addedViewModels)
        {
            // Items that aren't ViewModelBase are skipped.
            foreach (ViewModelBase viewModelToListenTo in addedViewModels.OfType<ViewModelBase>())
            {
                if (_viewModelChangeListenedTo.Contains(viewModelToListenTo))
                {
                    continue;
                }
                // Hook up the ViewModel changed event
                viewModelToListenTo.IsCheckedChangedViaProperty += ItemIsCheckedChanged;
                viewModelToListenTo.IsEnabledChanged += ItemIsEnabledChanged;
                // The HashSet keeps each item subscribed at most once.
                _viewModelChangeListenedTo.Add(viewModelToListenTo);
                // Now if it is checked - assume someone was lazy and didn't add it themselves - add it for them
                if (viewModelToListenTo.IsChecked == true)
                {
                    AddItemToCheckedItems(viewModelToListenTo);
                }
            }
            // The header is computed once, after the whole batch.
            UpdateHeaderChecked();
        }

        private void RemoveListeners(IList removedViewModels)
        {
            foreach (ViewModelBase viewModelToListenTo in removedViewModels.OfType<ViewModelBase>())
            {
                viewModelToListenTo.IsCheckedChangedViaProperty -= ItemIsCheckedChanged;
                viewModelToListenTo.IsEnabledChanged -= ItemIsEnabledChanged;
                // Removing an item that isn't tracked is a no-op on the HashSet.
                _viewModelChangeListenedTo.Remove(viewModelToListenTo);
                // Remove it from checked list
                RemovedItemFromCheckedItems(viewModelToListenTo);
            }
            UpdateHeaderChecked();
        }

        /// <summary>
        /// Set up the inbound event
        /// </summary>
        internal void OnSelectedItemChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Before applying the new event - stop the old one - and reset our control object
            if (e.OldValue != null)
            {
                // The synchronizer is stopped only when an old list existed.
                if (this._collectionSynchronizer != null)
                {
                    _collectionSynchronizer.Stop();
                    this._collectionSynchronizer = null;
                }
            }
            IList newList = e.NewValue as IList;
            // Binding a non-IList leaves no synchronizer running.
            if (newList == null)
            {
                return;
            }
            if (this._collectionSynchronizer == null)
            {
                // Pairs the control's SelectedItems with the bound list. It is replaced each time
                // the bound list changes.
                _collectionSynchronizer = new CollectionSynchronizer(_listControl.SelectedItems, newList);
            }
        }

        /// <summary>
        /// Switch the model to being checked
        /// </summary>
        /// <param name="viewModelBase"></param>
        private void AddItemToCheckedItems(ViewModelBase viewModelBase)
        {// this is done because the grid/list could be checked by default - causing null exception.
            // The Contains check keeps CheckedItems free of duplicates.
            if (_listControl.CheckedItems == null || _listControl.CheckedItems.Contains(viewModelBase))
            {
                return;
            }
            // Marks this change as our own so OnCheckItemsChanged ignores it.
            _updatingCheckItems = true;
            _listControl.CheckedItems.Add(viewModelBase);
            _updatingCheckItems = false;
        }

        /// <summary>
        /// Remove a view moel from being checked
        /// </summary>
        /// <param name="viewModelBase"></param>
        private void RemovedItemFromCheckedItems(ViewModelBase viewModelBase)
        {
            // this is done because the grid/list could be checked by default - causing null exception.
            if (_listControl.CheckedItems == null || !_listControl.CheckedItems.Contains(viewModelBase))
            {
                return;
            }
            _updatingCheckItems = true;
            _listControl.CheckedItems.Remove(viewModelBase);
            _updatingCheckItems = false;
        }

        /// <summary>
        /// What happens when the itemsSource has changed
        /// </summary>
        internal void OnItemsSourceChangedWorker(IEnumerable oldValue, IEnumerable newValue)
        {
            // Do we need to tear down the old one
            if (oldValue != null)
            {
                var oldNotifyCollection = oldValue as INotifyCollectionChanged;
                if (oldNotifyCollection != null)
                {
                    oldNotifyCollection.CollectionChanged -= OnItemsChanged;
                }
                if ((oldValue is IEnumerable))
                {
                    // Listeners are cleared whether or not the old source raised notifications.
                    RemoveAllListeners();
                }
            }
            if (newValue != null)
            {
                var newNotifyCollection = newValue as INotifyCollectionChanged;
                if (newNotifyCollection != null)
                {
                    newNotifyCollection.CollectionChanged += OnItemsChanged;
                }
                // Without a CheckedItems collection, no item listeners are attached for the new
                // source.
                if (_listControl.CheckedItems != null)
                {
                    _updatingCheckItems = true;
                    // CheckedItems is rebuilt from the new source's checked items before listeners
                    // are attached. AddListeners then skips these because of its Contains check.
                    _listControl.CheckedItems.Clear();
                    // Populate the inital list of checked items through the Checked items
                    foreach (ViewModelBase item in newValue.OfType<ViewModelBase>().Where(vm => vm.IsChecked == true))
                    {
                        _listControl.CheckedItems.Add(item);
                    }
                    _updatingCheckItems = false;
                    // Attaches to the control's Items, not to newValue directly.
                    AddListeners(_listControl.Items);
                }
            }
        }

        #region IDisposable
        private bool _disposed;


        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to do once Dispose has run.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The synchronizer is disposed only on an explicit Dispose. From the finalizer it
                // may already have been finalized.
                if (disposing)
                {
                    if (_collectionSynchronizer != null)
                    {
                        _collectionSynchronizer.Dispose();
                    }
                }
                _disposed = true;
            }
        }

        ~ListSupport()
        {
            // Only marks this object as disposed.
            Dispose(false);
        }
        #endregion
    }

}
