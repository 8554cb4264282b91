using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// Provides a wrapper around the transactional collection to give external access
    /// to the underlying collection, but without permitting acess to the contained
    /// items, which can be bound to.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ReadOnlyTransactionalCollection<T> : 
        ReadOnlyCollection<T>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// Provides a constructor for the transactional collection, which wraps the provided list.
        /// </summary>
        /// <param name="list"></param>
        public ReadOnlyTransactionalCollection(TransactionalCollection<T> list)
            : base(list)
        {
            // We wrap the underlying collections events and re-fire them under the ReadOnly{Collection} type.
            list.CollectionChanged += (s, e) => OnCollectionChanged(e);
            // Re-raises the inner event with this wrapper as the sender and a new args object
            // carrying the same name.
            list.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised only when the wrapped collection notifies; the wrapper never changes on its own.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


        #region INotifyCollectionChanged Members
        
        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null) CollectionChanged(this, args);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion
    }
}
