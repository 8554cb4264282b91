using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// Extends ObservableCollection but with the additional support of CopyFrom to accept a 
    /// series of state changes consisting of many individual actions into a single "ItemsChanged"
    /// notification.
    /// </summary>
    /// <typeparam name="T">The type of collection items.</typeparam>
    public class InternalTransactionalCollection<T> : ObservableCollection<T>,
        INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// Set only while CopyStateFrom rebuilds the contents, so the Clear and the per-item Adds
        /// raise nothing.
        /// </summary>
        private bool _disableEvents;
        /// <summary>
        /// Handlers are kept as (sender, handler) pairs rather than in the base events, so
        /// ClearBindings can drop every subscriber at once and each handler gets the recorded
        /// sender.
        /// </summary>
        private readonly List<Pair<object, NotifyCollectionChangedEventHandler>> _collectionChangedHandlers =
            new List<Pair<object, NotifyCollectionChangedEventHandler>>();
        private readonly List<Pair<object, PropertyChangedEventHandler>> _propertyChangedHandlers =
            new List<Pair<object, PropertyChangedEventHandler>>();

        /// <summary>
        /// Supports empty constructor.
        /// </summary>
        public InternalTransactionalCollection() : base() { }

        /// <summary>
        /// Supports IEnumerable constructor.
        /// </summary>
        /// <param name="source">Source collection to be copied.</param>
        public InternalTransactionalCollection(IEnumerable<T> source) : base(source) { }

        /// <summary>
        /// Gets/sets the collection host (the parent container of this collection instance).
        /// </summary>
        internal object Host { get; set; }

        /// <summary>
        /// This will clear all bindings (both CollectionChanged and PropertyChanged), which
        /// is useful when managing transactional edits/rollbacks.
        /// </summary>
        internal void ClearBindings()
        {
            // Handlers attached to the base class events are not in these lists and stay attached.
            _collectionChangedHandlers.Clear();
            _propertyChangedHandlers.Clear();
        }

        /// <summary>
        /// Copies the state of the source to this instance, and then notifies all changed events.
        /// </summary>
        /// <param name="source">Collection to get state from.</param>
        internal void CopyStateFrom(InternalTransactionalCollection<T> source)
        {
            // Events are suppressed during the rebuild so listeners see one Reset instead of one
            // Clear plus N Adds. An exception in Clear or Add leaves events disabled.
            _disableEvents = true;

            Clear();
            foreach (T t in source) Add(t);

            _disableEvents = false;

            // Raised after the flag is cleared, otherwise the overrides would swallow these events
            // too.
            RaiseChangedEvents();
        }

        /// <summary>
        /// Forces the collection to raise the collection changed events.
        /// </summary>
        internal void RaiseChangedEvents()
        {
            // Reset tells listeners to reread the whole collection. An empty property name means
            // every property may have changed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Also drops the base class's Count and indexer notices raised during the rebuild.
            if (_disableEvents) return;

            // Iterates over a copy so that a handler can add or remove subscriptions without
            // breaking the loop.
            foreach (Pair<object, NotifyCollectionChangedEventHandler> valuePair in _collectionChangedHandlers.ToArray())
            {
                // If within a transaction, we want to wait until all state is successfully committed back to the model
                // before we allow events to propagate.  Ideally, we should delay until the transaction is fully committed.
                // but even if the subsequent operations fail, the model will be rolled back before the event is
                // handled in the UI.
                if (Transaction.Current.State == TransactionState.Committing)
                {
                    // Each handler subscribes to Completed separately, with the same event args,
                    // and runs once the transaction completes rather than now.
                    Transaction.Current.Completed += (ss, ee) => valuePair.Second(valuePair.First, e);
                }
                else
                {
                    valuePair.Second(valuePair.First, e);
                }
            }
        }

        /// <summary>
        /// This is an internal property that allows supports removing bindings from all
        /// collections **without** breaking INTERNAL event subscription.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="handler"></param>
        public void AddCollectionChangedHandler(object sender, NotifyCollectionChangedEventHandler handler)
        {
            // Duplicates are allowed; the same pair added twice is called twice.
            _collectionChangedHandlers.Add(
                new Pair<object, NotifyCollectionChangedEventHandler>(sender, handler));
        }

        /// <summary>
        /// This is an internal event that removes internal event handlers from all collections (but
        /// it only works for for internal events, i.e., events added using AddCollectionChangedHandler and
        /// not this.CollectionChanged event version).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="handler"></param>
        public void RemoveCollectionChangedHandler(object sender, NotifyCollectionChangedEventHandler handler)
        {
            var pair = new Pair<object, NotifyCollectionChangedEventHandler>(sender, handler);

            // Removal matches by equality on the pair, so the sender and handler must both match
            // what was added. Only one copy of a duplicate is removed.
            if (_collectionChangedHandlers.Contains(pair))
            {
                _collectionChangedHandlers.Remove(pair);
            }
        }

        /// <summary>
        /// Hides the base event so that normal += and -= go through the pair lists with this
        /// collection as the sender.
        /// </summary>
        public new event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { AddCollectionChangedHandler(this, value); }

            remove { RemoveCollectionChangedHandler(this, value); }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_disableEvents) return;

            // Same deferral rule as collection changes: while the transaction is Committing,
            // delivery waits for Completed.
            foreach (Pair<object, PropertyChangedEventHandler> valuePair in _propertyChangedHandlers.ToArray())
            {
                // If within a transaction, we want to wait until all state is successfully committed back to the model
                // before we allow events to propagate.  Ideally, we should delay until the transaction is fully committed.
                // but even if the subsequent operations fail, the model will be rolled back before the event is
                // handled in the UI.
                if (Transaction.Current.State == TransactionState.Committing)
                {
                    Transaction.Current.Completed += (ss, ee) => valuePair.Second(valuePair.First, e);
                }
                else
                {
                    valuePair.Second(valuePair.First, e);
                }
            }
        }

        /// <summary>
        /// This is an internal property that allows supports removing bindings from all
        /// collections **without** breaking INTERNAL event subscription.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="handler"></param>
        public void AddPropertyChangedHandler(object sender, PropertyChangedEventHandler handler)
        {
            _propertyChangedHandlers.Add(
                new Pair<object, PropertyChangedEventHandler>(sender, handler));
        }

        /// <summary>
        /// This is an internal event that removes internal event handlers from all collections (but
        /// it only works for for internal events, i.e., events added using AddPropertyChangedHandler and
        /// not this.PropertyChanged event version).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="handler"></param>
        public void RemovePropertyChangedHandler(object sender, PropertyChangedEventHandler handler)
        {
            var pair = new Pair<object, PropertyChangedEventHandler>(sender, handler);

            if (_propertyChangedHandlers.Contains(pair))
                _propertyChangedHandlers.Remove(pair);
        }

        /// <summary>
        /// Hides the base event for the same reason as CollectionChanged.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { AddPropertyChangedHandler(this, value); }

            remove { RemovePropertyChangedHandler(this, value); }
        }
    }
}
