/*
 * An ObservableCollection whose Clear reports the removed items: before the usual Reset it raises
 * a Remove event listing every item that was in the list, so listeners that track items one by one
 * can release them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections
{
    public class ObservableList<T> : ObservableCollection<T>
    {
        private const string CountString = "Count";
        private const string IndexerName = "Item[]";

        public ObservableList()
        {
            // do nothing
        }

        public ObservableList(IEnumerable<T> collection) : base(collection)
        {
            // do nothing
        }

        public ObservableList(List<T> list) : base(list)
        {
            // do nothing
        }

        protected override void ClearItems()
        {
            CheckReentrancy();

            // Copies the items out before Items.Clear, since afterwards nothing is left to report;
            // the code raises both events even when Count is 0, with an empty removed list.
            var items = new T[Count];
            CopyTo(items, 0);

            Items.Clear();

            OnPropertyChanged(new PropertyChangedEventArgs(CountString));
            OnPropertyChanged(new PropertyChangedEventArgs(IndexerName));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items, 0));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
