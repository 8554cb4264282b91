/*
 * Read-only view over an ObservableCollection that exposes change notifications publicly. The base
 * class declares CollectionChanged and PropertyChanged as protected, so these new events forward
 * subscriptions to them, letting callers subscribe without casting to the notification interfaces.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections
{
    public class ReadOnlyObservableList<T> : ReadOnlyObservableCollection<T>
    {
        public new event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { base.CollectionChanged += value; }
            remove { base.CollectionChanged -= value; }
        }

        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        public ReadOnlyObservableList(ObservableCollection<T> list) : base(list)
        {
            // do nothing
        }
    }
}
