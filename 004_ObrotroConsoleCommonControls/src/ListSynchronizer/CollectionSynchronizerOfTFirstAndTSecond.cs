/*
 * Keeps two strongly typed lists in step on the thread that created the synchronizer, using a
 * typed converter for each direction. The constructor only stores the lists and captures that
 * thread's Dispatcher. Nothing is observed until Start subscribes to both lists through the weak
 * collection-changed event manager. ReceiveWeakEvent routes each notification to
 * PerformSyncAction, which unsubscribes from the target, replays the change on it and subscribes
 * again. Converted objects are tracked so that removal or Dispose can dispose them. Stop, Start,
 * event handling and Dispose each check that they run on the captured dispatcher's thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Obrotro.Console.Common;

namespace Obrotro.Console.CommonControls.ListSynchronizer
{
    /// <summary>
    /// Synchronizes a pair of lists via an INotifyCollectionChanged interface. 
    /// The lists are strongly typed to a converstion must be defined from
    /// one object to another. When a list change event is received, the 
    /// operation is replicated on the target list (including moves, inserts, and deletes).
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    public class CollectionSynchronizer<TFirst, TSecond> : IWeakEventListener, IDisposable where TFirst : class where TSecond : class
    {
        /// <summary>
        /// Dispatcher of the constructing thread; VerifyAccess on it throws
        /// InvalidOperationException when called from any other thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private bool _disposed;

        //Ordering does not need to be preserved, hence hashset used instead of Dictionary.
        //stores converted objects so that they can be disposed properly.
        private readonly HashSet<Object> _convertedObjects = new HashSet<Object>(new ObjectReferenceEqualityComparer());
        private readonly bool _disposeConvertedObjects;

        private readonly IList<TFirst> _firstList;
        private readonly IList<TSecond> _secondList;
        private readonly Func<TFirst, TSecond> _firstToSecondConverter;
        private readonly Func<TSecond, TFirst> _secondToFirstConverter;

        /// <summary>
        /// Constructs a synchronizer on the current thread.
        /// </summary>
        /// <exception cref="InvalidOperationException">The current thread is not the dispatcher thread</exception>
        /// <param name="firstList"></param>
        /// <param name="secondList"></param>
        /// <param name="firstToSecond">converts items of the firstList (source) for the secondList (destination)</param>
        /// <param name="secondToFirst">converts items of the secondList (source) for the firstList (destination)</param>
        /// <param name="disposeConvertedObjects">if true, call dispose on the converted objects when the synchronizer is disposed.</param>
        public CollectionSynchronizer(IList<TFirst> firstList, IList<TSecond> secondList, Func<TFirst, TSecond> firstToSecond, Func<TSecond, TFirst> secondToFirst, Boolean disposeConvertedObjects)
        {
            if (firstList == null) throw new ArgumentNullException("firstList");
            if (secondList == null) throw new ArgumentNullException("secondList");
            // This rejects only the case where both converters are null.
            if (firstToSecond == null && secondToFirst == null) throw new ArgumentNullException("firstToSecond", "At least one converter must be supplied");
            
            _firstList = firstList;
            _secondList = secondList;
            _firstToSecondConverter = firstToSecond;
            _secondToFirstConverter = secondToFirst;
            _disposeConvertedObjects = disposeConvertedObjects;

            // Dispatcher.FromThread returns null when no dispatcher has been created for the
            // thread, so construction fails on, for example, a plain worker thread.
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            if (_dispatcher == null) throw new InvalidOperationException("CollectionSynchronizer must be used on the Dispatcher thread");
        }

        private void RegisterForListChanges<T>(IList<T> selectedItems)
        {
            if (selectedItems is INotifyCollectionChanged notifier)
                CollectionChangedEventManager.AddListener(notifier, this);

        }

        private void UnRegisterForListChanges<T>(IList<T> selectedItems)
        {
            if (selectedItems is INotifyCollectionChanged notifier)
                CollectionChangedEventManager.RemoveListener(notifier, this);
        }


        /// <summary>
        /// Detaches this synchronizer from the source and destination.
        /// </summary>
        /// <exception cref="InvalidOperationException">The current thread is not the dispatcher thread</exception>
        public void Stop()
        {
            _dispatcher.VerifyAccess();
            UnRegisterForListChanges(_firstList);
            UnRegisterForListChanges(_secondList);
        }

        /// <summary>
        /// No initial copy is made and both lists are observed unconditionally. Indexes in later
        /// notifications are applied unchanged, so the lists should already hold corresponding
        /// items in the same order.
        /// </summary>
        public void Start()
        {
            _dispatcher.VerifyAccess();
            RegisterForListChanges(_firstList);
            RegisterForListChanges(_secondList);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            _dispatcher.VerifyAccess();

            // The typed list must also implement the non-generic IList, or the event is reported
            // unhandled; ObservableCollection<T> implements both.
            IList sourceList = sender as IList;
            NotifyCollectionChangedEventArgs args = e as NotifyCollectionChangedEventArgs;
            if (sourceList == null || args == null)
                return false;

            // Reference identity decides the direction; a sender matching neither list is ignored
            // but reported as handled.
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

        private void PerformSyncAction<TFrom, TTo>(IEnumerable<TFrom> senderList, IList<TTo> listToUpdate, Func<TFrom, TTo> converter, NotifyCollectionChangedEventArgs args)
        {
            // Unsubscribing first keeps the edits below from being echoed back to the source list;
            // the target is subscribed again after the switch.
            UnRegisterForListChanges(listToUpdate);
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddAction(listToUpdate, args, converter);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Moves use no converter: the existing destination objects change position,
                    // and nothing is created or disposed.
                    MoveAction(listToUpdate, args);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ReplaceAction(listToUpdate, args, converter);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveAction(listToUpdate, args);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset arguments carry no items, so the target is rebuilt from the whole
                    // sender list.
                    ResetAction(listToUpdate, senderList, converter);
                    break;
            }

            RegisterForListChanges(listToUpdate);
        }

        /// <summary>
        /// Only Clear, Add and enumeration are needed, so an ICollection is enough here.
        /// </summary>
        private void ResetAction<TA,TB>(ICollection<TA> listToUpdate, IEnumerable<TB> sourceList, Func<TB, TA> converter)
        {
            DisposeItems(listToUpdate);
            listToUpdate.Clear();
            foreach (var remoteObject in sourceList)
            {
                TA convertedObject = converter(remoteObject);
                listToUpdate.Add(convertedObject);
                _convertedObjects.Add(convertedObject);
            }
        }

        private static void MoveAction<TA>(IList<TA> destinationlist, NotifyCollectionChangedEventArgs args)
        {
            // Example: OldStartingIndex 1, NewStartingIndex 3 and one item. The item at 1 is
            // removed, then inserted at index 3 of the shortened list.
            for (Int32 i = 0; i < args.OldItems.Count; i++)
            {
                TA item = destinationlist[i + args.OldStartingIndex];
                destinationlist.RemoveAt(i + args.OldStartingIndex);
                destinationlist.Insert(i + args.NewStartingIndex, item);
            }
        }

        private void ReplaceAction<TA,TB>(IList<TA> destinationlist,NotifyCollectionChangedEventArgs args, Func<TB,TA> converter)
        {
            // The old items at OldStartingIndex are removed, and disposed if tracked, before the
            // converted new items are inserted at NewStartingIndex.
            RemoveAction(destinationlist, args);
            AddAction(destinationlist, args, converter); 
        }

        private void AddAction<TA, TB>(IList<TA> destinationlist, NotifyCollectionChangedEventArgs args, Func<TB, TA> converter)
        {
            Int32 count = args.NewItems.Count;
            for (Int32 i = 0; i < count; i++)
            {
                Int32 position = args.NewStartingIndex + i;
                // NewItems is untyped, so the cast throws InvalidCastException if the sender's
                // items are not TB.
                TB item = (TB) args.NewItems[i];
                TA convertedObject = converter(item);
                // Insert allows indexes up to Count; a larger position is appended. Example: Count
                // 2 and position 4 gives Add at index 2.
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

        private void RemoveAction<T>(IList<T> destinationlist, NotifyCollectionChangedEventArgs args)
        {
            // Removing at the same index count times removes a contiguous block, e.g.
            // OldStartingIndex 1 with 2 items removes what were indexes 1 and 2.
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
            // Only objects created by AddAction or ResetAction are tracked. Removal from the set happens whether
            // or not the object is disposed.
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
        /// Stop runs first, so no notification can be replayed into lists whose converted objects
        /// are being disposed.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            _dispatcher.VerifyAccess();
            // VerifyAccess runs before this check, so even a repeated call from another thread
            // throws.
            if (_disposed) return;
            if (disposing)
            {
                Stop();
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

        #endregion
    }
}
