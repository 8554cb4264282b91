/*
 * Carries the item that raised a property change alongside that change's property name, so a
 * collection-level listener knows which element changed.
 */
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    public class PropertyChangedEventArgsExtension<T> : PropertyChangedEventArgs where T : INotifyPropertyChanged
    {
        public PropertyChangedEventArgsExtension(T eventSource, PropertyChangedEventArgs eventArgs)
            : base(eventArgs.PropertyName)
        {
            EventSource = eventSource;
        }

        public T EventSource { get; private set; }
    }
}
