using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// A transactional collection.
    /// </summary>
    /// <typeparam name="T">The type to collect.</typeparam>
    /// <remarks>
    /// No Serializable attribute here because events cannot be seriialized. Implement they own serialization if you need it.
    /// </remarks>
    public class TransactionalCollection<T> : TransactionalBase<InternalTransactionalCollection<T>>, IList<T>, INotifyCollectionChanged, INotifyPropertyChanged, IList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionalCollection{T}" /> class.
        /// </summary>
        public TransactionalCollection()
        {
            // Each instance, bound or not, adds its own subscription to the shared stack so new
            // copies forward their changes to this instance.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransactionalCollection{T}" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        private TransactionalCollection(TransactionalCollection<T> source)
            : base(source)
        {
            Initialize();
        }

        /// <summary>
        /// Creates the bound instance.
        /// </summary>
        /// <returns>A new copy of the <see cref="TransactionalCollection{T}"/> object that points to the same data scope.</returns>
        public TransactionalCollection<T> CreateBoundInstance()
        {
            // The bound instance shares the data but has its own InternalCollectionChanged and
            // InternalPropertyChanged handlers.
            return new TransactionalCollection<T>(this);
        }

        /// <summary>
        /// Initializes the property map.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This function is self-documenting.")]
        private void Initialize()
        {
            ScopeStack.NewScopeCreated += (s, e) =>
                                              {
                                                  // Changes from each new working copy are forwarded
                                                  // to the Internal events on this wrapper.
                                                  e.NewScopeItem.CollectionChanged += (ss, ee) => OnInternalCollectionChanged(ee);
                                                  e.NewScopeItem.PropertyChanged += (ss, ee) => OnInternalPropertyChanged(ee);
                                              };
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="TransactionalCollection{T}"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="TransactionalCollection{T}"/>.</param>
        /// <returns>
        /// The index of <paramref name="item"/> if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(T item)
        {
            // Reads never create a working copy once one exists, so reading inside a nested
            // transaction does not take a copy.
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the <see cref="TransactionalCollection{T}"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="TransactionalCollection{T}"/>.</param>
        public void Insert(int index, T item)
        {
            // Every mutating member goes through GetWritableDataScope, so a write outside an
            // Active transaction throws before the list is touched.
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Insert(index, item);
        }

        /// <summary>
        /// Removes the <see cref="TransactionalCollection{T}"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction)[index];
            }
            set
            {
                ScopeStack.GetWritableDataScope(ThisCurrentTransaction)[index] = value;
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="TransactionalCollection{T}"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="TransactionalCollection{T}"/>.</param>
        public void Add(T item)
        {
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Add(item);
        }

        /// <summary>
        /// Removes all items from the <see cref="TransactionalCollection{T}"/>.
        /// </summary>
        public void Clear()
        {
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="TransactionalCollection{T}"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="TransactionalCollection{T}"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="TransactionalCollection{T}"/>; otherwise, false.
        /// </returns>
        public bool Contains(T item)
        {
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="TransactionalCollection{T}"/>.
        /// </summary>
        /// <returns>The number of elements contained in the <see cref="TransactionalCollection{T}"/>.</returns>
        public int Count
        {
            get
            {
                return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="TransactionalCollection{T}"/> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="TransactionalCollection{T}"/> is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="TransactionalCollection{T}"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="TransactionalCollection{T}"/>.</param>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the <see cref="TransactionalCollection{T}"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="TransactionalCollection{T}"/>.
        /// </returns>
        public bool Remove(T item)
        {
            return ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Remove(item);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<T> GetEnumerator()
        {
            return ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction).GetEnumerator();
        }

        /// <summary>
        /// Creates a clone item.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>A cloned item.</returns>
        public override InternalTransactionalCollection<T> CreateCloneItem(InternalTransactionalCollection<T> source)
        {
            // Null arrives only when the stack is empty, for the first copy of the data.
            if (source == null)
            {
                return new InternalTransactionalCollection<T>();
            }

            // The copy takes the items, not the source's handlers, so listeners on the outer copy
            // are not told about changes in the nested one.
            return new InternalTransactionalCollection<T>(source);
        }

        /// <summary>
        /// Updates the previous transaction item data.
        /// </summary>
        /// <param name="previousScopeItem">The previous scope item.</param>
        /// <param name="committingScopeItem">The committing scope item.</param>
        public override void UpdatePreviousTransactionItemData(InternalTransactionalCollection<T> previousScopeItem, InternalTransactionalCollection<T> committingScopeItem)
        {
            // The outer copy keeps its identity and handlers and takes on the state of the
            // committed inner copy.
            previousScopeItem.CopyStateFrom(committingScopeItem);
        }

        /// <summary>
        /// Clears the event bindings from item.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void ClearEventBindingsFromItem(InternalTransactionalCollection<T> item)
        {
            item.ClearBindings();
        }

        /// <summary>
        /// Raises the changed events.
        /// </summary>
        /// <param name="item">The item.</param>
        public override void RaiseChangedEvents(InternalTransactionalCollection<T> item)
        {
            item.RaiseChangedEvents();
        }

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Subscriptions go to the working copy of the transaction in effect; if none
                // exists yet for it, they are saved on that transaction and applied when one does.
                ScopeStack.AttachEvent(ThisCurrentTransaction, x => x.AddPropertyChangedHandler(this, value));
            }

            remove
            {
                // Removal is deferred the same way as adding, so a removal made before the copy
                // exists is replayed after the matching addition, in saved order.
                ScopeStack.AttachEvent(ThisCurrentTransaction, x => x.RemovePropertyChangedHandler(this, value));
            }
        }

        /// <summary>
        /// Raises the <see cref="E:InternalPropertyChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnInternalPropertyChanged(PropertyChangedEventArgs e)
        {
            // InternalPropertyChanged is a plain event, unlike InternalCollectionChanged, which
            // keeps its own list of sender and handler pairs.
            if (InternalPropertyChanged == null)
            {
                return;
            }

            InternalPropertyChanged(this, e);
        }

        /// <summary>
        /// Occurs when a property changes on the current transaction data scope.
        /// </summary>
        public event PropertyChangedEventHandler InternalPropertyChanged;

        /// <summary>
        /// Occurs when the collection has changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Listeners attached here hear changes of only one working copy; a handler added
                // in a nested transaction is removed from that copy when it is merged into an
                // existing outer copy.
                ScopeStack.AttachEvent(ThisCurrentTransaction, x => x.AddCollectionChangedHandler(this, value));
            }

            remove
            {
                ScopeStack.AttachEvent(ThisCurrentTransaction, x => x.RemoveCollectionChangedHandler(this, value));
            }
        }

        /// <summary>
        /// Called when [internal collection changed].
        /// </summary>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnInternalCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The array copy allows handlers to subscribe or unsubscribe while being notified.
            foreach (var pair in _internalCollectionChangedHandlers.ToArray())
            {
                pair.Second(pair.First, e);
            }
        }

        /// <summary>
        /// Occurs when the internal collection has changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler InternalCollectionChanged
        {
            add
            {
                AddInternalCollectionChangedHandler(this, value);
            }

            remove
            {
                RemoveInternalCollectionChangedHandler(this, value);
            }
        }

        /// <summary>
        /// The container for event handlers.
        /// </summary>
        private readonly List<Pair<object, NotifyCollectionChangedEventHandler>> _internalCollectionChangedHandlers = new List<Pair<object, NotifyCollectionChangedEventHandler>>();

        /// <summary>
        /// Attaches to the internal collection changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="handler">The handler.</param>
        public void AddInternalCollectionChangedHandler(object sender, NotifyCollectionChangedEventHandler handler)
        {
            _internalCollectionChangedHandlers.Add(new Pair<object, NotifyCollectionChangedEventHandler>(sender, handler));
        }

        /// <summary>
        /// Detaches from the internal collection changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="handler">The handler.</param>
        public void RemoveInternalCollectionChangedHandler(object sender, NotifyCollectionChangedEventHandler handler)
        {
            var elementToRemove = new Pair<object, NotifyCollectionChangedEventHandler>(sender, handler);
            // Removal matches on sender and handler together, so a handler added for this wrapper
            // is not removed for another bound instance sharing the data.
            if (_internalCollectionChangedHandlers.Contains(elementToRemove))
            {
                _internalCollectionChangedHandlers.Remove(elementToRemove);
            }
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="index">The index.</param>
        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction)).CopyTo(array, index);
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="TransactionalCollection{T}"/> is synchronized (thread safe).
        /// </summary>
        /// <returns>true if the <see cref="TransactionalCollection{T}"/> is synchronized (thread safe); otherwise, false.</returns>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Moves the specified old index.
        /// </summary>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="newIndex">The new index.</param>
        public void Move(int oldIndex, int newIndex)
        {
            ScopeStack.GetWritableDataScope(ThisCurrentTransaction).Move(oldIndex, newIndex);
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
        /// </summary>
        /// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.</returns>
        public object SyncRoot
        {
            get
            {
                // The shared stack serves as the sync root, so bound instances over the same data
                // lock on the same object.
                return ScopeStack;
            }
        }

        #endregion

        #region IList Members

        /// <summary>
        /// Adds to.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The position into which the new element was inserted.</returns>
        int IList.Add(object value)
        {
            // The result is the index within the current working copy, which may not be the final
            // position after merging.
            return ((IList)ScopeStack.GetWritableDataScope(ThisCurrentTransaction)).Add(value);
        }

        /// <summary>
        /// Determines whether [contains] [the specified value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        bool IList.Contains(object value)
        {
            return ((IList)ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction)).Contains(value);
        }

        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The index of the value if found; otherwise, -1.</returns>
        int IList.IndexOf(object value)
        {
            return ((IList)ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction)).IndexOf(value);
        }

        /// <summary>
        /// Inserts the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        void IList.Insert(int index, object value)
        {
            ((IList)ScopeStack.GetWritableDataScope(ThisCurrentTransaction)).Insert(index, value);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is fixed size.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is fixed size; otherwise, <c>false</c>.
        /// </value>
        public bool IsFixedSize
        {
            get
            {
                // This reads the current working copy, creating a first copy if the stack is
                // empty.
                return ((IList)ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction)).IsFixedSize;
            }
        }

        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        void IList.Remove(object value)
        {
            ((IList)ScopeStack.GetWritableDataScope(ThisCurrentTransaction)).Remove(value);
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Object"/> at the specified index.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return ((IList)ScopeStack.GetReadOnlyDataScope(ThisCurrentTransaction))[index];
            }

            set
            {
                ((IList)ScopeStack.GetWritableDataScope(ThisCurrentTransaction))[index] = value;
            }
        }

        #endregion
    }
}
