/*
 * Extends an observable collection so that it also forwards each contained item's property
 * changes. It keeps a PropertyChanged handler on exactly the items it currently holds, adding and
 * removing handlers as the collection changes. Each forwarded change is raised as the collection's
 * own PropertyChanged, wrapped so listeners can tell which item changed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    public class ObservableCollectionExtension<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Old items are unsubscribed before new ones are subscribed. For a move, both lists hold
        /// the same item, so it ends up with exactly one handler.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Unsubscribe(e.OldItems);
            Subscribe(e.NewItems);
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// A clear raises a reset notification that carries no OldItems, so handlers must be
        /// detached here, while the items are still enumerable, before the base clears them.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T element in this)
            {
                element.PropertyChanged -= ContainedElementChanged;
            }
            base.ClearItems();
        }

        #region Private methods

        private void Subscribe(IEnumerable items)
        {
            if (items != null)
            {
                foreach (T element in items)
                {
                    element.PropertyChanged += ContainedElementChanged;
                }
            }
        }

        private void Unsubscribe(IEnumerable items)
        {
            if (items != null)
            {
                foreach (T element in items)
                {
                    element.PropertyChanged -= ContainedElementChanged;
                }
            }
        }

        /// <summary>
        /// The sender is cast to T, and the change goes out through the collection's own
        /// PropertyChanged with the original property name.
        /// </summary>
        private void ContainedElementChanged(object sender, PropertyChangedEventArgs e)
        {
            var args = new PropertyChangedEventArgsExtension<T>((T)sender, e);
            base.OnPropertyChanged(args);
        }

        #endregion
    }
}
