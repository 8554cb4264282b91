/*
 * Replays a collection change event onto something else: either a dependent IList<T> kept as a
 * copy of the source, or caller-supplied callbacks that receive a user state object, the item and
 * its index. Each public OnCollectionChanged switches on the action and hands the event's indexes
 * and item lists to the matching AddItems, RemoveItems, MoveItems, ReplaceItems or Reset helper.
 * The list-based helpers wrap their callback variants with a lambda that edits the list. The
 * dependent list must hold the same items in the same order as the source for the indexes to line
 * up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections
{
    public static class OnCollectionChangedHelper
    {
        /// <summary>
        /// Edits dependentList in place to apply the change; for example an Add of two items at
        /// NewStartingIndex 3 inserts them at 3 and 4.
        /// </summary>
        public static void OnCollectionChanged<T>(NotifyCollectionChangedEventArgs args, IList<T> dependentList)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(args.NewStartingIndex, args.NewItems, dependentList);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(args.OldStartingIndex, args.OldItems, dependentList);
                    break;
                case NotifyCollectionChangedAction.Move:
                    MoveItems(args.NewStartingIndex, args.OldStartingIndex, args.NewItems, dependentList);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ReplaceItems(args.NewStartingIndex, args.OldItems, args.NewItems, dependentList);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Reset(dependentList);
                    break;
            }
        }

        /// <summary>
        /// Callers that only care about additions and removals get no-op callbacks for replace,
        /// move and reset.
        /// </summary>
        public static void OnCollectionChanged<T>(NotifyCollectionChangedEventArgs args, object userState, Action<object, T, int> addAction, Action<object, T, int> removeAction)
        {
            OnCollectionChanged(args, userState, addAction, removeAction, (o, i, arg3, arg4) => { }, (o, arg2, arg3, arg4) => { }, o => { });
        }

        public static void OnCollectionChanged<T>(NotifyCollectionChangedEventArgs args, object userState, Action<object, T, int> addAction, Action<object, T, int> removeAction, Action<object, int, T, T> replaceAction)
        {
            OnCollectionChanged(args, userState, addAction, removeAction, replaceAction, (o, arg2, arg3, arg4) => { }, o => { });
        }

        public static void OnCollectionChanged<T>(NotifyCollectionChangedEventArgs args, object userState, Action<object, T, int> addAction, Action<object, T, int> removeAction, Action<object, int, T, T> replaceAction,
            Action<object, T, int, int> moveAction, Action<object> resetAction)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItems(args.NewStartingIndex, args.NewItems, userState, addAction);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(args.OldStartingIndex, args.OldItems, userState, removeAction);
                    break;
                case NotifyCollectionChangedAction.Move:
                    MoveItems(args.NewStartingIndex, args.OldStartingIndex, args.NewItems, userState, moveAction);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ReplaceItems(args.OldStartingIndex, args.OldItems, args.NewItems, userState, replaceAction);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    Reset(userState, resetAction);
                    break;
            }
        }

        public static void AddItems<T>(int newStartingIndex, IList newItems, IList<T> dependentList)
        {
            AddItems<T>(newStartingIndex, newItems, null, (userState, item, index) => dependentList.Insert(index, item));
        }

        public static void AddItems<T>(int newStartingIndex, IList newItems, object userState, Action<object, T, int> addAction)
        {
            // Items are cast to T, so a new item of another type throws InvalidCastException; each
            // goes at the starting index plus its offset, which keeps their order.
            for (var i = 0; i < newItems.Count; ++i)
            {
                var item = (T) newItems[i];
                var index = newStartingIndex + i;
                addAction(userState, item, index);
            }
        }

        public static void RemoveItems<T>(int oldStartingIndex, IList oldItems, IList<T> dependentList)
        {
            RemoveItems<T>(oldStartingIndex, oldItems, null, (userState, item, oldIndex) => dependentList.RemoveAt(oldIndex));
        }

        public static void RemoveItems<T>(int oldStartingIndex, IList oldItems, object userState, Action<object, T, int> removeAction)
        {
            // Walks backwards so each removal happens at a higher index first, leaving the lower
            // indexes still valid: removing two items from index 3 calls removeAction at 4, then
            // at 3.
            for (var i = oldItems.Count - 1; i >= 0; --i)
            {
                var item = (T) oldItems[i];
                var index = oldStartingIndex + i;
                removeAction(userState, item, index);
            }
        }

        public static void MoveItems<T>(int newStartingIndex, int oldStartingIndex, IList items, IList<T> dependentList)
        {
            MoveItems<T>(newStartingIndex, oldStartingIndex, items, null, (userState, item, oldIndex, newIndex) =>
            {
                dependentList.RemoveAt(oldIndex);
                dependentList.Insert(newIndex, item);
            });
        }

        public static void MoveItems<T>(int newStartingIndex, int oldStartingIndex, IList items, object userState, Action<object, T, int, int> moveAction)
        {
            // Reports each moved item with its old and new position, so one item moved from 1 to 4
            // gives moveAction(item, 1, 4); the list variant then removes at 1 and inserts at 4.
            for (var i = 0; i < items.Count; ++i)
            {
                var item = (T) items[i];
                var oldIndex = oldStartingIndex + i;
                var newIndex = newStartingIndex + i;

                moveAction(userState, item, oldIndex, newIndex);
            }
        }

        public static void ReplaceItems<T>(int startingIndex, IList oldItems, IList newItems, IList<T> dependentList)
        {
            ReplaceItems<T>(startingIndex, oldItems, newItems, null, (userState, index, oldItem, newItem) => dependentList[index] = newItem);
        }

        public static void ReplaceItems<T>(int startingIndex, IList oldItems, IList newItems, object userState, Action<object, int, T, T> replaceAction)
        {
            // Pairs old and new items by position and loops over newItems.Count, so oldItems needs
            // at least as many entries; replacing one item at index 2 sets dependentList[2] to the
            // new item.
            for (var i = 0; i < newItems.Count; ++i)
            {
                var oldItem = (T) oldItems[i];
                var newItem = (T) newItems[i];
                var index = startingIndex + i;

                replaceAction(userState, index, oldItem, newItem);
            }
        }

        public static void Reset<T>(IList<T> dependentList)
        {
            Reset(null, o => dependentList.Clear());
        }

        /// <summary>
        /// A reset carries no items, so only the user state reaches the callback; the list variant
        /// just clears the dependent list.
        /// </summary>
        public static void Reset(object userState, Action<object> resetAction)
        {
            resetAction(userState);
        }
    }
}
