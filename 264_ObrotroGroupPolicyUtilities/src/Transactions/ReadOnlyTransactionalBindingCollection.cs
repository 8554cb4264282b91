/*
 * Presents a TransactionalCollection as a read-only list of BindingFacade wrappers in the same
 * order, kept in step by replaying each source collection change on that list. Wrap builds the
 * initial list for the private constructor, which subscribes to the source's events; changes and
 * property names are re-raised with this object as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// Provides a wrapper to facade bindigns for all items in the collection.
    /// </summary>
    /// <typeparam name="T">The type of collection items.</typeparam>
    public class ReadOnlyTransactionalBindingCollection<T>
        : ReadOnlyCollection<object>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private TransactionalCollection<T> _coll;
        /// <summary>
        /// The same list passed to the base class, so edits made to it here are what readers of
        /// this read-only view see.
        /// </summary>
        private Collection<object> _list;

        private ReadOnlyTransactionalBindingCollection(
            TransactionalCollection<T> coll, Collection<object> list)
            : base(list)
        {
            _coll = coll;
            _list = list;
            
            _coll.CollectionChanged += (s, e) => OnCollectionChanged(e);
            _coll.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Wraps a transactional collection with an read-only item-wrapping Binding collection.
        /// </summary>
        /// <param name="coll">Collection to wrap.</param>
        /// <returns>Returns an READ-ONLY item-wrapping binding collection for the specified collection.</returns>
        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static ReadOnlyTransactionalBindingCollection<T> Wrap(TransactionalCollection<T> coll)
        {
            // Wrappers are created from the collection's current contents, so the list starts
            // index-aligned with coll.
            var list = new Collection<object>();
            foreach (T t in coll) list.Add(new BindingFacade<T>(t));

            return new ReadOnlyTransactionalBindingCollection<T>(coll, list);
        }

        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region INotifyCollectionChanged Members
        
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // Translated args carry the wrappers rather than raw items, so listeners see objects
            // of the same kind as the list contents.
            NotifyCollectionChangedEventArgs newArgs = null;
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is wrapped and inserted at NewStartingIndex, keeping
                    // the wrapper at the same index as its source item.
                    BindingFacade<T> newItem = new BindingFacade<T>((T)args.NewItems[0]);
                    newArgs = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        newItem, args.NewStartingIndex);
                    _list.Insert(args.NewStartingIndex, newItem);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // The existing wrapper is reused rather than recreated; e.g. moving from 0 to
                    // 2 in [a,b,c] removes a to give [b,c], then inserts at 2 to give [b,c,a].
                    object value = _list[args.OldStartingIndex];
                    newArgs = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Move,
                        value, args.NewStartingIndex, args.OldStartingIndex);
                    _list.RemoveAt(args.OldStartingIndex);
                    _list.Insert(args.NewStartingIndex, value);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The args are built before RemoveAt so they report the wrapper being removed,
                    // not the one that slides into its place.
                    newArgs = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove, _list[args.OldStartingIndex], args.OldStartingIndex);
                    _list.RemoveAt(args.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    BindingFacade<T> item = new BindingFacade<T>((T)args.NewItems[0]);
                    // The old wrapper is read from the list before being overwritten so it can be
                    // reported as the replaced item.
                    newArgs = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Replace, item,
                        _list[args.NewStartingIndex], args.NewStartingIndex);
                    _list[args.NewStartingIndex] = item;
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset rebuilds all wrappers from the source's current contents and forwards
                    // the original args unchanged.
                    _list.Clear();
                    newArgs = args;
                    foreach (T t in _coll) _list.Add(new BindingFacade<T>(t));
                    break;
            }
            if (CollectionChanged != null) CollectionChanged(this, newArgs);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion
    }
}
