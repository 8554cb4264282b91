/*
 * Keeps a sorted mirror of an inner live collection, ordered by a key taken from each item. On
 * construction or a reset it copies and sorts the whole inner list; afterwards single adds,
 * removes and replaces are placed by binary search. An item whose properties change is moved only
 * when it falls out of order with its neighbours. Update requests and the live mode are passed
 * through to the inner collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.GroupPolicy.Utilities.Workers
{
    internal class OrderByWorker<T, TKey> : LiveCollection<T>
    {
        private LiveCollection<T> _liveCollection;

        internal OrderByWorker(LiveCollection<T> innerCollection, Func<T, TKey> keySelector, IComparer<TKey> comparer)
            : base(innerCollection)
        {
            // The comparer must exist before Initialize sorts with it; a null keySelector throws
            // here, while a null comparer falls back to Comparer<TKey>.Default.
            _comparer = new OrderByComparer(keySelector, comparer);
            _liveCollection = innerCollection;
            Initialize();
        }

        protected override void OnUpdate()
        {
            _liveCollection.Update();
        }

        protected override LiveMode OnGetLiveMode()
        {
            return _liveCollection.LiveMode;
        }


        private void Initialize()
        {
            try
            {
                // Updates stay disabled while the list is cleared and refilled, and the finally
                // block turns them back on even if the sort throws.
                DisableUpdates();

                this.Clear();

                T[] newArray = new T[InnerCollection.Count];

                Array.Copy(InnerCollection.ToArray(), newArray, InnerCollection.Count);

                // Array.Sort is not stable, so items with equal keys may not keep their inner
                // order.
                Array.Sort(newArray, _comparer);

                foreach (T item in newArray)
                {
                    this.Add(item);
                }
            }
            finally
            {
                EnableUpdates();
            }
        }


        protected override void OnItemPropertyChanged(T sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            int selectedIndex = IndexOf(sender);
            // Example: with keys 1, 3, 5 and the middle key changed to 4, both neighbour checks
            // hold (3 ≤ 4 ≤ 5), so nothing moves; changed to 6, it fails against 5, so the item is
            // removed and reinserted after it.
            if ((selectedIndex == 0 || (_comparer.Compare(this[selectedIndex - 1], sender) <= 0))
                && (selectedIndex == this.Count - 1 || (_comparer.Compare(sender, this[selectedIndex + 1]) <= 0)))
                return;

            this.Remove(sender);
            InsertNewItem(sender);
            base.OnItemPropertyChanged(sender, e);
        }

        protected override void OnInnerCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Moves and other actions are ignored, since position in the inner list does not
                // affect key order; only the first entry of each item list is read.
                default:
                    return;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    InsertNewItem((T)e.NewItems[0]);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    this.Remove((T)e.OldItems[0]);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    this.Remove((T)e.OldItems[0]);
                    InsertNewItem((T)e.NewItems[0]);
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    Initialize();
                    break;
            }
        }

        private void InsertNewItem(T newItem)
        {
            // A miss returns the complement of the insertion point: with keys 1, 3, 5, inserting 4
            // gives ~2, so the item goes at index 2.
            int idx = Array.BinarySearch<T>(this.ToArray(), newItem, _comparer);
            if (idx < 0)
            {
                this.Insert(~idx, newItem);
            }
            else
            {
                this.Insert(idx, newItem);
            }
        }

        private OrderByComparer _comparer { get; set; }

        /// <summary>
        /// Implement an IComparer that delegates the final comparison of objects to the user-specified selector function.
        /// </summary>
        private class OrderByComparer : IComparer<T>
        {

            private Func<T, TKey> _keySelector;
            private IComparer<TKey> _comparer;

            internal OrderByComparer(Func<T, TKey> keySelector, IComparer<TKey> comparer)
            {
                if (keySelector == null)
                {
                    throw new ArgumentNullException("keySelector");
                }
                _keySelector = keySelector;
                if (comparer == null)
                {
                    _comparer = Comparer<TKey>.Default;
                }
                else
                {
                    _comparer = comparer;
                }
            }

            public int Compare(T x, T y)
            {
                // The key selector runs on both items for every comparison.
                return _comparer.Compare(_keySelector(x), _keySelector(y));
            }
        }
    }
}
