using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

namespace Obrotro.GroupPolicy.Utilities.Workers
{
    /// <summary>
    /// This is a filtered view. For each item in the inner collection, _map records whether that
    /// item currently appears here.
    /// </summary>
    internal class WhereWorker<T> : LiveCollection<T>
    {
        #region Fields

        /// <summary>
        /// LiveCollection version of InnerCollection
        /// </summary>
        LiveCollection<T> _liveCollection;
                /// <summary>
        /// Predicate used for comparisons
        /// </summary>
        Func<T, bool> _predicate;

        /// <summary>
        /// A mapping from _liveCollection to this
        /// </summary>
        List<bool> _map = new List<bool>();

        #endregion

        #region Constructors

        /// <summary>
        /// Create an instance of a worker to support filtering of LiveCollections
        /// </summary>
        /// <param name="innerCollection">The base collection</param>
        /// <param name="predicate">The predicate function to use</param>
        internal WhereWorker(LiveCollection<T> innerCollection, Func<T, bool> predicate)
            : base(innerCollection, false)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException("predicate");
            }

            this._predicate = predicate;
            _liveCollection = innerCollection;

            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Update this collection to detect undetected changes in the collection contents
        /// </summary>
        protected override void OnUpdate()
        {
            try
            {
                this.DisableUpdates();

                // Update all
                _liveCollection.Update();

                // Every inner item is tested against the predicate again, so changes that raised
                // no events are still picked up. The map and the inner collection must have the
                // same length at this point.
                for (int i = 0; i < InnerCollection.Count; i++)
                {
                    bool predicateTrue = _predicate(InnerCollection[i]);
                    if (_map[i] && !predicateTrue)
                    {
                        Exclude(i);
                    }
                    if (!_map[i] && predicateTrue)
                    {
                        Include(i);
                    }
                }
            }
            finally
            {
                EnableUpdates();
            }
        }

        /// <summary>
        /// Determines if the collection is live
        /// </summary>
        /// <returns>The liveness of the underlying collection</returns>
        protected override LiveMode OnGetLiveMode()
        {
            return _liveCollection.LiveMode;
        }

        /// <summary>
        /// Reset all internal state
        /// </summary>
        private void Initialize()
        {
            ResetAll();

            // The capacity is set so the map does not resize while one entry is added per inner
            // item.
            _map.Capacity = InnerCollection.Count;

            foreach (T entry in InnerCollection)
            {
                if (_predicate(entry))
                {
                    _map.Add(true);
                    base.Add(entry);
                }
                else
                {
                    _map.Add(false);
                }
            }
        }

        /// <summary>
        /// Remove all items in this collection and clear the internal state
        /// </summary>
        private void ResetAll()
        {
            Clear();
            _map.Clear();
        }

        /// <summary>
        /// Respond to changes in the underlying collection
        /// </summary>        
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnInnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Check against the predicate, to potentially raise CollectionChanged events on this
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // A false placeholder is inserted first, so later map indices shift to match
                    // the inner collection. It also means Include does not see the new item as
                    // already present.
                    _map.Insert(e.NewStartingIndex, false);
                    if (_predicate((T)(e.NewItems[0])))
                    {
                        Include(e.NewStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    // Exclude must run before the map entry is removed, because it uses the map to
                    // find the item's position here.
                    Exclude(e.OldStartingIndex);
                    _map.RemoveAt(e.OldStartingIndex);
                    _map.Insert(e.NewStartingIndex, false);
                    if (_predicate((T)(e.NewItems[0])))
                    {
                        Include(e.NewStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    Exclude(e.OldStartingIndex);
                    _map.RemoveAt(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // The same inner index is reused, so the map length stays the same. The old
                    // item is removed from this view before the new one is tested against the
                    // predicate.
                    Exclude(e.NewStartingIndex);
                    if (_predicate((T)(e.NewItems[0])))
                    {
                        Include(e.NewStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    Initialize();
                    break;
            }

            base.OnInnerCollectionChanged(sender, e);
        }

        /// <summary>
        /// Respond to a change to one of live items in the parent collection, to detect removal of that item from this collection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnItemPropertyChanged(T sender, PropertyChangedEventArgs e)
        {
            int index = InnerCollection.IndexOf(sender);
            // Items that are no longer in the inner collection are ignored.
            if (index == -1)
            {
                return;
            }

            if (_predicate(sender))
            {
                Include(index);
            }
            else
            {
                Exclude(index);
            }

            base.OnItemPropertyChanged(sender, e);
        }

        /// <summary>
        /// Include an item from the original collection
        /// </summary>
        /// <param name="index">The original index of the item</param>
        private void Include(int index)
        {
            if (this._map[index])
            {
                // Already included
                return;
            }

            // The position here equals the number of included items before this index. For a map
            // of [true, false, true], Include(1) inserts at position 1.
            int insertIndex = this._map.Take(index).Where((entry) => entry).Count();

            base.Insert(insertIndex, InnerCollection[index]);
            this._map[index] = true;
        }

        /// <summary>
        /// Exclude an item from the original collection
        /// </summary>
        /// <param name="index">The original index of the item</param>
        private void Exclude(int index)
        {
            if (!this._map[index])
            {
                // Already not included
                return;
            }

            // The same count finds the item's position here. This works only while its map entry
            // is still true.
            int removeIndex = this._map.Take(index).Where((entry) => entry).Count();

            this.RemoveAt(removeIndex);
            this._map[index] = false;
        }

        #endregion
    }
}
