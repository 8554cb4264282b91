/*
 * Keeps two untyped lists holding corresponding items in the same order, converting each item as
 * it passes from one list to the other. The constructor checks its arguments and calls Start.
 * Start copies the contents of whichever list is non-empty into the empty one, then subscribes
 * through the weak collection-changed event manager to each list whose counterpart is writable.
 * Each notification reaches ReceiveWeakEvent, which picks the direction and converter, and
 * PerformSyncAction replays the Add, Move, Replace, Remove or Reset on the other list. Objects
 * created by the converters during replay are tracked in a set, so they can be disposed when
 * removed or when the synchronizer is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.ListSynchronizer
{
    /// <summary>
    /// Synchronizes a pair of lists. This is similar to CollectionSynchronizer&lt;RemoteObjectBase&gt; but
    /// it doesn't require that the shore lists be strongly typed lists, making it more suitable for working
    /// with Avalon ItemsSource properties, which are IEnumerable but not IList&lt;T&gt;.
    /// </summary>
    public class CollectionSynchronizer : IWeakEventListener, IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool) so that converted objects are disposed at most once through that
        /// path.
        /// </summary>
        private bool _disposed;

        //Ordering does not need to be preserved, hence hashset used instead of Dictionary.
        //stores converted objects so that they can be disposed properly.
        private readonly HashSet<Object> _convertedObjects = new HashSet<Object>(new ObjectReferenceEqualityComparer());
        /// <summary>
        /// Only decides whether tracked objects get Dispose called; DisposeItem drops them from the
        /// tracking set either way.
        /// </summary>
        private readonly bool _disposeConvertedObjects;

        private readonly IList _firstList;
        private readonly IList _secondList;
        /// <summary>
        /// Applied to every item that crosses from the first list to the second; the two-argument
        /// constructor passes identity functions, so the same objects end up in both lists.
        /// </summary>
        private readonly Func<Object, Object> _firstToSecondConverter;
        private readonly Func<Object, Object> _secondToFirstConverter;

        /// <summary>
        /// Constructs a synchronizer on the current thread.
        /// </summary>
        /// <exception cref="InvalidOperationException">firstList and seconfList cannot both be readonly</exception>
        /// <param name="firstList"></param>
        /// <param name="secondList"></param>
        /// <param name="firstToSecond">synchronizes from the firstList (source) to the secondList (destination)</param>
        /// <param name="secondToFirst">synchronizes from the secondList (source) to the firstlist (destination)</param>
        /// <param name="disposeConvertedObjects">if true, call dispose on the converted objects when the synchronizer is disposed.</param>
        public CollectionSynchronizer(IList firstList, IList secondList, Func<Object, Object> firstToSecond, Func<Object, Object> secondToFirst, Boolean disposeConvertedObjects)
        {
            if (firstList == null) throw new ArgumentNullException("firstList");
            if (secondList == null) throw new ArgumentNullException("secondList");
            if (firstToSecond == null) throw new ArgumentNullException("firstToSecond");
            if (secondToFirst == null) throw new ArgumentNullException("secondToFirst");
            // With both lists read-only, nothing could ever be written to either side.
            if (firstList.IsReadOnly && secondList.IsReadOnly)
                throw new InvalidOperationException("Both lists cannot be readonly");

            _firstList = firstList;
            _secondList = secondList;
            _firstToSecondConverter = firstToSecond;
            _secondToFirstConverter = secondToFirst;
            _disposeConvertedObjects = disposeConvertedObjects;

            // Start runs before construction returns. After the initial copy both lists are
            // non-empty, so a later call to Start throws unless one list has been emptied first.
            Start();
        }


        /// <summary>
        /// Constructs a synchronizer on the current thread.
        /// </summary>
        /// <exception cref="InvalidOperationException">firstList and seconfList cannot both be readonly</exception>
        /// <param name="firstList"></param>
        /// <param name="secondList"></param>
        public CollectionSynchronizer(IList firstList, IList secondList)
            :this(firstList, secondList, (o) => o, (o) => o, false)
        {
        }



        /// <summary>
        /// A list that does not implement INotifyCollectionChanged is never observed, so its
        /// changes are not carried to the other list.
        /// </summary>
        private void RegisterForListChanges(IList selectedItems)
        {
            if (selectedItems is INotifyCollectionChanged notifier)
                CollectionChangedEventManager.AddListener(notifier, this);

        }

        private void UnRegisterForListChanges(IList selectedItems)
        {
            if (selectedItems is INotifyCollectionChanged notifier)
                CollectionChangedEventManager.RemoveListener(notifier, this);
        }

        /// <summary>
        /// Detaches this synchronizer from the source and destination.
        /// </summary>
        public void Stop()
        {
            // Both lists are detached whichever of them Start subscribed; Stop does not dispose
            // anything.
            UnRegisterForListChanges(_firstList);
            UnRegisterForListChanges(_secondList);
        }

        /// <summary>
        /// Precondition: at least one list is empty, so the initial copy never has to merge two
        /// sets of items.
        /// </summary>
        public void Start()
        {
            // Example: first holds 3 items and second holds 0, so the three converted items are
            // appended to second; if both hold items this throws.
            if (_firstList.Count != 0 && _secondList.Count != 0)
            { 
                throw new InvalidOperationException("At least one list must be empty");
            }

            if (_firstList.Count > 0)
            {
                // The target list comes first in the argument order and the source second.
                SynchronizeListsOnStartUp(_secondList, _firstList, _firstToSecondConverter);
            }
            else if (_secondList.Count > 0)
            {
                SynchronizeListsOnStartUp(_firstList, _secondList, _secondToFirstConverter);
            }

            // A list is only observed when its counterpart can be written, because its changes are
            // replayed there. Example: if second is read-only, first is not subscribed, while
            // second still is because first is writable.
            if (!_secondList.IsReadOnly)
                RegisterForListChanges(_firstList);
            if (!_firstList.IsReadOnly)
                RegisterForListChanges(_secondList);
        }

        private static void SynchronizeListsOnStartUp(IList to, IList from, Func<Object, Object> converter)
        {
            // Reached when the empty list is the read-only one, e.g. an empty read-only first list
            // and a non-empty second list. It throws before any item is added.
            if (to.IsReadOnly)
            {
                throw new InvalidOperationException("Target list is readonly");
            }
            foreach (var item in from)
            {
                to.Add(converter(item));
            }
        }

        /// <summary>
        /// Returning false reports the event as unhandled. That happens when the sender is not a
        /// non-generic IList or the arguments are not collection-change arguments.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            IList sourceList = sender as IList;
            NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
            if (sourceList == null || args == null)
                return false;

            // Reference identity is compared, so a different list that is equal by content is not
            // mistaken for one of the pair. A sender matching neither list is ignored but still
            // reported as handled.
            if (ReferenceEquals(sourceList, _firstList))
            {
                PerformSyncAction(_firstList, _secondList, _firstToSecondConverter, args);
            }
            else if (ReferenceEquals(sourceList, _secondList))
            {
                 PerformSyncAction(_secondList, _firstList, _secondToFirstConverter, args);
            }
            return true;
        }

        private void PerformSyncAction(IEnumerable senderList, IList listToUpdate, Func<Object, Object> converter, NotifyCollectionChangedEventArgs args)
        {
            // The target is unsubscribed while it is edited; otherwise its own change
            // notifications would be replayed back onto the source. It is subscribed again after
            // the switch.
            UnRegisterForListChanges(listToUpdate);
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddAction(listToUpdate, args, converter);
                    break;
                case NotifyCollectionChangedAction.Move:
                    MoveAction(listToUpdate, args, converter);
                    break;
                 case NotifyCollectionChangedAction.Replace:
                    ReplaceAction(listToUpdate, args, converter);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveAction(listToUpdate, args);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset arguments carry no items, so the whole sender list is read and the
                    // target is rebuilt from it.
                    ResetAction(listToUpdate, senderList, converter);
                    break;
            }

            RegisterForListChanges(listToUpdate);
        }

        private void ResetAction(IList listToUpdate, IEnumerable sourceList, Func<object, object> converter)
        {
            // Tracked items are disposed while the target still holds them, then the target is
            // cleared; untracked items are simply dropped.
            DisposeItems(listToUpdate);
            listToUpdate.Clear();
            foreach (var remoteObject in sourceList)
            {
                Object convertedObject = converter(remoteObject);
                listToUpdate.Add(convertedObject);
                _convertedObjects.Add(convertedObject);
            }
        }

        private void MoveAction(IList listToUpdate, NotifyCollectionChangedEventArgs args, Func<object, object> converter)
        {
            // A move is replayed as a removal followed by an insertion. The moved items are
            // therefore converted again into new objects, and the old converted objects are
            // disposed if tracked.
            RemoveAction(listToUpdate, args);
            AddAction(listToUpdate, args, converter);
        }

        private void ReplaceAction(IList listToUpdate,NotifyCollectionChangedEventArgs args, Func<object, object> converter)
        {
            RemoveAction(listToUpdate, args);
            AddAction(listToUpdate, args, converter); 
        }

        private void AddAction(IList destinationlist, NotifyCollectionChangedEventArgs args, Func<object, object> converter)
        {
            // New items keep their order, each going to the next index after NewStartingIndex.
            Int32 count = args.NewItems.Count;
            for (Int32 i = 0; i < count; i++)
            {
                Int32 position = args.NewStartingIndex + i;
                Object item = args.NewItems[i];
                Object convertedObject = converter(item);
                // IList.Insert accepts indexes up to Count, so a position past the end is appended
                // instead. Example: destination Count 2 and position 4 gives Add at index 2, while
                // position 2 equals Count and is inserted at the end.
                if (position > destinationlist.Count)
                {
                    destinationlist.Add(convertedObject);
                }
                else
                {
                    destinationlist.Insert(position, convertedObject);
                }
                _convertedObjects.Add(convertedObject);
            }
        }

        private void RemoveAction(IList destinationlist, NotifyCollectionChangedEventArgs args)
        {
            // Removing at OldStartingIndex count times takes out a contiguous block, because each
            // RemoveAt shifts later items down. Example: OldStartingIndex 1 with 2 old items
            // removes what were indexes 1 and 2. Items are read from the destination rather than
            // from OldItems, which holds the source-side objects.
            int count = args.OldItems.Count;
            for (Int32 i = 0; i < count; i++)
            {
                var deletedObject = destinationlist[args.OldStartingIndex];
                destinationlist.RemoveAt(args.OldStartingIndex);
                DisposeItem(deletedObject);
            }           
        }

        private void DisposeItems(IEnumerable items)
        {
            foreach (var item in items)
            {
                DisposeItem(item);
            }
        }

        private void DisposeItem(Object item)
        {
            // Only objects produced by AddAction or ResetAction are in the set; membership follows
            // the set's comparer.
            if (_convertedObjects.Contains(item))
            {
                if (_disposeConvertedObjects)
                {
                    var disposableObject = item as IDisposable;
                    if (disposableObject != null)
                    {
                        disposableObject.Dispose();
                    }
                }
                _convertedObjects.Remove(item);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path touches converted objects. The finalizer path just sets the
        /// flag, since those objects may already have been finalized. Subscriptions are not removed
        /// here; Stop does that.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_disposeConvertedObjects && _convertedObjects != null)
                    {
                        foreach (var convertedItem in _convertedObjects)
                        {
                            var disposableObject = convertedItem as IDisposable;
                            if (disposableObject != null)
                            {
                                disposableObject.Dispose();
                            }
                        }
                    }
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~CollectionSynchronizer()
        {
            Dispose(false);
        }

        #endregion
    }
}
