/*
 * Extension methods for lists and sequences: filtered removal, joining values into one display
 * string, finding an index, merging one sorted list into another, sorting in place, building sets,
 * keeping unique items, chunking, finding the min or max by key, and attaching connect and
 * disconnect callbacks to a collection's items as it changes. Several methods build on others.
 * RemoveItems by item set turns the set into a predicate for the predicate overload. AddRange runs
 * through ForEach. Every ValuesAsString overload ends in the three-flag version. SynchronizeLists
 * sorts through SortList, which first checks IsSortedAscending. MonitorConnect hands its work to
 * the private CollectionAction class, which keeps per-item state between the connect and
 * disconnect callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Text;
using Obrotro.Console.Common.Properties;
using System.Collections;

namespace Obrotro.Console.Common
{
    public static class ListUtilities
    {
        /// <summary>
        /// Removes zero or more items from the list
        /// </summary>
        /// <param name="items">The list to remove the items from</param>
        /// <param name="shouldRemove">Filter to determine which items to remove</param>
        public static void RemoveItems<T>(this IList<T> items, Predicate<T> shouldRemove)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (shouldRemove == null)
            {
                throw new ArgumentNullException("shouldRemove");
            }

            // iterate backwards through list and remove any item you'd like
            for (int i = items.Count - 1; i >= 0; --i)
            {
                // Walking from the end means RemoveAt only shifts items already visited; e.g.
                // removing b from [a, b, c] at i = 1 still leaves a at index 0 for the next step.
                if (shouldRemove(items[i]))
                {
                    items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes an arbitrary collection of items from the list
        /// </summary>
        /// <param name="items">The list to remove the items from</param>
        /// <param name="itemsToRemove">The items in question</param>
        public static void RemoveItems<T>(this IList<T> items, IEnumerable<T> itemsToRemove)
        {
            if (itemsToRemove == null)
            {
                throw new ArgumentNullException("itemsToRemove");
            }

            // The set gives one hash lookup per list item, and matching uses
            // ObjectReferenceEqualityComparer<T> instead of the default comparer for T; a null
            // list is rejected by the predicate overload after the set is built.
            var hash = new HashSet<T>(itemsToRemove, new ObjectReferenceEqualityComparer<T>());

            RemoveItems(items, hash.Contains);
        }

        /// <summary>
        /// Adds a range of items to the end of a list
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            // A null items sequence is rejected by ForEach; because ForEach copies the items
            // first, adding a list to itself through this method appends one copy of its original
            // items instead of looping forever.
            items.ForEach(list.Add);
        }

        /// <summary>
        ///  Iterates through a list and performs an action on each item
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> list, Action<T> action)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // ToList enumerates the whole sequence before any action runs, so the action may
            // change the source without disturbing the enumeration.
            list.ToList().ForEach(action);
        }

        /// <summary>
        /// Returns a string containing the values of each item in a list, 
        /// separated by the list separator; when removeDuplicates is set, 
        /// duplicates are removed and the values are sorted in a case insensitive manner
        /// </summary>
        public static string ValuesAsString<T>(this IEnumerable<T> items, bool removeDuplicates)
        {
            // One flag drives both de-duplication and sorting, always case-insensitively; e.g.
            // ["b", "A", "B"] with true drops "B" as a repeat of "b", sorts to A, b, and joins
            // them with Resources.ListSeparator.
            return items.ValuesAsString(removeDuplicates, removeDuplicates, true);
        }

        /// <summary>
        /// Returns a string containing the values of each item in a list,
        /// separated by commas, optionally sorted and paired with duplicates removed
        /// </summary>
        public static string ValuesAsString<T>(this IEnumerable<T> items, bool removeDuplicates, bool sortItems, bool caseInsensitive)
        {
            // Null and empty input both return Resources.EmptyField instead of joining nothing;
            // Any starts one enumeration and the joining below starts another, so a lazy source is
            // enumerated twice.
            if (items == null || !items.Any())
            {
                return Resources.EmptyField;
            }

            IEnumerable<string> allStrings;

            if (removeDuplicates)
            {
                var values = new List<string>();
                // The set only records which values were seen, while values keeps the first
                // spelling in original order, so with case-insensitive matching "Abc" then "abc"
                // keeps "Abc"; every item gets ToString called on it, so items must not be null.
                var valueSet = new HashSet<string>(caseInsensitive ? StringComparer.CurrentCultureIgnoreCase : StringComparer.Ordinal);

                foreach (var item in items)
                {
                    string value = item.ToString();
                    if (!valueSet.Contains(value))
                    {
                        values.Add(value);
                        valueSet.Add(value);
                    }
                }

                allStrings = values;
            }
            else
            {
                allStrings = items.Select(x => x.ToString());
            }

            // Sorting uses the same case rule as de-duplication: current-culture ignoring case, or
            // ordinal otherwise.
            if (sortItems)
            {
                allStrings = allStrings.OrderBy(x => x, caseInsensitive ? StringComparer.CurrentCultureIgnoreCase : StringComparer.Ordinal);
            }

            var sb = new StringBuilder();

            bool first = true;
            foreach (var str in allStrings)
            {
                // The separator goes before every item except the first, so n items get n - 1
                // separators.
                if (!first)
                {
                    sb.Append(Resources.ListSeparator);
                }
                sb.Append(str);

                first = false;
            }

            return sb.ToString();

        }

        /// <summary>
        /// Returns a string containing the values of each item in a list, 
        /// without removing duplicates or sorting
        /// </summary>
        public static string ValuesAsString<T>(this IEnumerable<T> items)
        {
            // Passing false turns off both de-duplication and sorting, so the case flag has no
            // effect here.
            return items.ValuesAsString(false);
        }

        /// <summary>
        /// Returns the first index of an item in a collection
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> items, Predicate<T> condition)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            // Counts positions in enumeration order, giving a zero-based index; -1 means nothing
            // matched, which includes an empty sequence.
            int index = 0;

            foreach (T item in items)
            {
                if (condition(item))
                {
                    return index;
                }
                index++;
            }

            return -1;
        }

        /// <summary>
        /// Synchronizes two lists.  It assumes the existing list is sorted like the new list.  The function updates existingItems accordingly
        /// </summary>
        /// <param name="updateItem">This action is performed when a pair of items are found to be the same and allows for updating rather than complete replacement</param>
        /// <param name="sortCompare">a function that specifies how to compare and sort both existingItems and newItems</param>
        public static void SynchronizeLists<T>(this IList<T> existingItems, IEnumerable<T> newItems, Action<T, T> updateItem, Func<T, T, int> sortCompare)
        {
            // Copying newItems lets the merge index and sort it without touching the caller's
            // sequence, while existingItems itself is sorted in place; a null newItems throws from
            // ToList.
            List<T> newItemsList = newItems.ToList();

            existingItems.SortList(sortCompare);

            newItemsList.Sort((item1, item2) => sortCompare(item1, item2));

            int i = 0;
            // Merge walk: the first i entries of existingItems always match the first i new items.
            // E.g. with existing [1, 3, 4] and new [1, 2, 4, 5], 1 = 1 is updated, 2 is inserted
            // before 3, 3 is removed, 4 = 4 is updated, and the loop ends at i = 3 with [1, 2, 4].
            while (i < existingItems.Count())
            {
                if (i < newItemsList.Count())
                {
                    T existingItem = existingItems[i];
                    T newItem = newItemsList[i];

                    int comparison = sortCompare(existingItem, newItem);

                    // i is not advanced after RemoveAt because the next existing item slides into
                    // position i.
                    if (comparison < 0) // the existing item doesn't exist in the new list
                    {
                        existingItems.RemoveAt(i);
                    }
                    else if (comparison > 0) // new item comes before this one
                    {
                        // Inserting shifts the current existing item to i + 1, where it is
                        // compared with the next new item.
                        existingItems.Insert(i, newItem);
                        ++i;
                    }
                    else
                    {
                        // Equal items keep the existing instance, which updateItem refreshes from
                        // the new one.
                        updateItem(existingItem, newItem);
                        ++i;
                    }
                }
                else
                {
                    // Once the new items are used up, every remaining existing item is removed.
                    existingItems.RemoveAt(i);
                }
            }

            // Because existingItems now mirrors newItemsList up to its own count, the rest of the
            // new items are appended in order; in the example 5 is added to give [1, 2, 4, 5].
            for (int ii = existingItems.Count(); ii < newItemsList.Count(); ii++)
            {
                existingItems.Add(newItemsList[ii]);
            }
        }

        public static bool IsSortedAscending<T>(this IList<T> collection, Func<T, T, int> sortCompare)
        {
            // Checks adjacent pairs only and allows equal neighbours; empty and one-item lists
            // count as sorted.
            for (int i = 0; i < collection.Count - 1; i++)
            {
                if (sortCompare(collection[i], collection[i + 1]) > 0)
                {
                    return false;
                }
            }

            return true;
        }

        public static void SortList<T>(this IList<T> collection, Func<T, T, int> sortCompare)
        {
            // Returning early leaves an already sorted list untouched, since List.Sort and
            // Array.Sort are not stable and could reorder items that compare equal.
            if (collection.IsSortedAscending(sortCompare))
            {
                return;
            }

            // List<T> and arrays are sorted directly in place; any other IList is copied, sorted,
            // and written back item by item through its indexer, so it must allow index
            // assignment.
            List<T> list = collection as List<T>;
            if (list != null)
            {
                list.Sort((x, y) => sortCompare(x, y));

                return;
            }

            T[] arr = collection as T[];
            if (arr != null)
            {
                Array.Sort(arr, (x, y) => sortCompare(x, y));

                return;
            }

            list = collection.ToList();
            list.Sort((x, y) => sortCompare(x, y));

            for (int i = 0; i < collection.Count; i++)
            {
                collection[i] = list[i];
            }
        }

        public static HashSet<TOut> ToHashSet<TOut, TIn>(this IEnumerable<TIn> input, Func<TIn, TOut> elementSelector)
        {
            // The HashSet drops repeated selected values, so the result can hold fewer items than
            // the input; this overload uses the default comparer for TOut.
            var output = new HashSet<TOut>();
            foreach (var item in input)
            {
                output.Add(elementSelector(item));
            }

            return output;
        }

        public static HashSet<TOut> ToHashSet<TOut, TIn>(this IEnumerable<TIn> input, IEqualityComparer<TOut> comparer,  Func<TIn, TOut> elementSelector)
        {
            // Same as above, except that duplicates are judged by the given comparer.
            var output = new HashSet<TOut>(comparer);
            foreach (var item in input)
            {
                output.Add(elementSelector(item));
            }

            return output;
        }

        public static IEnumerable<T> SelectUnique<T>(this IEnumerable<T> list, Func<T, object> uniqueProperty)
        {
            // Keeps the first item for each distinct key, in the order the keys first appear; keys
            // are typed as object, so they are matched by their Equals and GetHashCode.
            return from item in list
                   group item by uniqueProperty(item) into grp
                   select grp.First();
        }

        public static IEnumerable<T> SelectUnique<T>(this IEnumerable<T> list)
        {
            // Items are grouped by themselves, so one item is kept per set of items that are equal
            // under T's default equality.
            return from item in list
                   group item by item into grp
                   select grp.First();
        }

        public static bool ContentsAreEqual<T>(this IList<T> list, IList<T> compareList)
        {
            // The same instance, including two null references, counts as equal without checking
            // any items.
            if (object.ReferenceEquals(list, compareList))
            {
                return true;
            }

            if (list.Count != compareList.Count)
            {
                return false;
            }

            for (int i = 0; i < list.Count(); i++)
            {
                // Items are compared position by position with the first list's Equals, so its
                // items must not be null, and the same items in a different order give false.
                if (!list[i].Equals(compareList[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public static IEnumerable<IEnumerable<T>> Chunk<T>(this IEnumerable<T> input, int chunkSize)
        {
            // As an iterator, this runs only while the result is enumerated, and an empty input
            // yields no chunks.
            IList<T> current = new List<T>();
            int count = 0;

            foreach (T item in input)
            {
                current.Add(item);
                count++;

                // A full chunk is handed out and a fresh list is started, so chunks already
                // returned never change; e.g. five items with chunkSize 2 give [a, b], [c, d],
                // [e]. With chunkSize 0 or less, count never matches, so everything comes out as
                // one chunk.
                if (count == chunkSize)
                {
                    count = 0;
                    yield return current;

                    current = new List<T>();
                }
            }

            if (current.Count > 0)
            {
                yield return current;
            }
        }

        #region Monitoring Connect

        /// <summary>
        /// Keeps, in _entered, the object returned by connectAction for each connected item and
        /// passes it back to disconnectAction when the item leaves. Items are keys under T's
        /// default equality, so null items cannot be stored.
        /// </summary>
        private class CollectionAction<T>
        {
            private readonly Dictionary<T, object> _entered = new Dictionary<T, object>();
            private readonly IEnumerable<T> _collection;
            private readonly Func<T, object> _connectAction;
            private readonly Action<T, object> _disconnectAction;

            internal CollectionAction(IEnumerable<T> collection, Func<T, object> connectionAction, Action<T, object> disconnectAction)
            {
                _collection = collection;
                _connectAction = connectionAction;
                _disconnectAction = disconnectAction;
            }

            public void Connect()
            {
                // Subscribing before connecting the current items means later changes are
                // followed; a collection without INotifyCollectionChanged only gets this one
                // initial pass.
                var notify = _collection as INotifyCollectionChanged;
                if (notify != null)
                {
                    notify.CollectionChanged += OnCollectionChanged;
                }

                Connect(_collection);
            }

            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Reset:
                        // Keys are copied first because Disconnect removes entries from _entered
                        // while iterating; afterwards everything in the collection's current
                        // content is connected again.
                        Disconnect(new List<T>(_entered.Keys));
                        Connect(_collection);
                        break;
                    case NotifyCollectionChangedAction.Add:
                    case NotifyCollectionChangedAction.Remove:
                    case NotifyCollectionChangedAction.Replace:
                        // Replace reports both old and new items, so disconnecting first and
                        // connecting second handles all three actions through one path.
                        if (e.OldItems != null)
                        {
                            Disconnect(e.OldItems.Cast<T>());
                        }
                        if (e.NewItems != null)
                        {
                            Connect(e.NewItems.Cast<T>());
                        }
                        break;
                    // Move changes only positions, not membership, so nothing is connected or
                    // disconnected.
                    case NotifyCollectionChangedAction.Move:
                    default:
                        break;
                }
            }

            private void Connect(IEnumerable<T> items)
            {
                // Without a connect action nothing is tracked, so any later disconnect receives
                // null as the stored value.
                if (_connectAction == null)
                {
                    return;
                }
                foreach (T item in items)
                {
                    // Each distinct item is connected once, even if it appears several times or is
                    // reported again.
                    if (!_entered.ContainsKey(item))
                    {
                        _entered[item] = _connectAction(item);
                    }
                }
            }

            private void Disconnect(IEnumerable<T> items)
            {
                object stored;
                foreach (T item in items)
                {
                    // An item that was never connected still reaches disconnectAction, with null
                    // as its stored value.
                    if (!_entered.TryGetValue(item, out stored))
                    {
                        stored = null;
                    }

                    if (_disconnectAction != null)
                    {
                        _disconnectAction(item, stored);
                    }
                    _entered.Remove(item);
                }
            }
        }

        public static void MonitorConnect<T>(this IEnumerable<T> collection, Func<T, object> connectAction, Action<T, object> disconnectAction)
        {
            // The CollectionAction is referenced only by the CollectionChanged handler it
            // subscribes, so it stays alive as long as the collection keeps that handler.
            var ca = new CollectionAction<T>(collection, connectAction, disconnectAction);
            ca.Connect();
        }

        #endregion


        #region Or - ling

        public static bool AnyAndAll<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            // Starts as false, so an empty sequence gives false; otherwise the result is the
            // predicate value of the last item checked, which is true only if every item passed.
            // Evaluation stops at the first item that fails.
            bool all = false;
            foreach (T item in collection)
            {
                all = predicate(item);
                if (!all)
                    break;
            }
            return all;
        }

        #endregion

        #region MinBy / MaxBy

        public static TSource MinBy<TSource, TKey>(
            this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            where TKey : IComparable
        {
            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
            {
                // Empty input throws instead of returning a default value.
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource min = sourceIterator.Current;
                TKey minKey = selector(min);
                while (sourceIterator.MoveNext())
                {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateProjected = selector(candidate);
                    // A strict less-than keeps the earliest item among equal keys; e.g. keys [3,
                    // 1, 1] return the item with the first 1. The selector runs once per item.
                    if (candidateProjected.CompareTo(minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }

        public static TSource MaxBy<TSource, TKey>
            (this IEnumerable<TSource> source, Func<TSource, TKey> selector)
            where TKey : IComparable
        {
            using (IEnumerator<TSource> sourceIterator = source.GetEnumerator())
            {
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }
                TSource max = sourceIterator.Current;
                TKey maxKey = selector(max);
                while (sourceIterator.MoveNext())
                {
                    TSource candidate = sourceIterator.Current;
                    TKey candidateProjected = selector(candidate);
                    // A strict greater-than keeps the earliest item among equal maximum keys,
                    // mirroring MinBy.
                    if (candidateProjected.CompareTo(maxKey) > 0)
                    {
                        max = candidate;
                        maxKey = candidateProjected;
                    }
                }
                return max;
            }
        }

        #endregion
    }
}
