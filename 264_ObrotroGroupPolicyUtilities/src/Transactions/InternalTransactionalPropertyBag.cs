using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// This class provides generic read/write access to named properties.  PropertyBag is
    /// used to store properties that are added by extenders.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class InternalTransactionalPropertyBag : INotifyPropertyChanged, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<Pair<object, PropertyChangedEventHandler>> _propertyChangedEventHandlers =
            new List<Pair<object, PropertyChangedEventHandler>>();
        private readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>();

        /// <summary>
        /// This class supports a default constructor.
        /// </summary>
        public InternalTransactionalPropertyBag() { }

        /// <summary>
        /// This class supports a constructor that copies state from another instance.
        /// </summary>
        public InternalTransactionalPropertyBag(InternalTransactionalPropertyBag source)
        {
            // A null source gives an empty bag. Handlers are never copied, only values.
            if (source != null)
            {
                foreach (KeyValuePair<string, object> entry in source._dictionary)
                {
                    _dictionary.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// Unlike the constructor, a null source throws here, after the dictionary has already been
        /// cleared.
        /// </summary>
        internal void CopyStateFrom(InternalTransactionalPropertyBag source)
        {
            _dictionary.Clear();

            foreach (KeyValuePair<string, object> entry in source._dictionary)
            {
                _dictionary.Add(entry.Key, entry.Value);
            }

            // Raises a single empty-name notice instead of one per key.
            RaiseChangedEvent();
        }

        /// <summary>
        /// Gets a property of the given type with the specified name.  If one does not exist,
        /// the specified defaultValue is returned.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="key">The name of the property to get.</param>
        /// <param name="defaultValue">The default value to return if the property doesn't exist.</param>
        /// <returns>The value of the property, if found, otherwise the specified default value.</returns>
        internal T Get<T>(string key, T defaultValue)
        {
            object existingValue;
            // A missing key returns defaultValue. A value of the wrong type throws
            // InvalidCastException instead of falling back.
            if (!_dictionary.TryGetValue(key, out existingValue))
            {
                return defaultValue;
            }
            // A stored null cast to a value type T also throws.
            return (T)existingValue;
        }

        /// <summary>
        /// Sets a property with the given key to the given value.
        /// </summary>
        /// <param name="key">The name of the property to set.</param>
        /// <param name="value">The value to set the property to.</param>
        internal void Set<T>(string key, T value)
        {
            object existingValue;
            // Unchanged values raise no event. The cast throws if the key already holds a value of
            // another type.
            if (_dictionary.TryGetValue(key, out existingValue) &&
                EqualityComparer<T>.Default.Equals((T)existingValue, value))
            {
                // We already have a value for this property and it matches.
                return;
            }

            // Setting a key for the first time always notifies, even if the value equals
            // default(T).
            _dictionary[key] = value;
            this.OnPropertyChanged(key);
        }

        #region IEnumerable<KeyValuePair<string, object>> Members

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Clears all entries within the property bag, and notifies any listeners.
        /// </summary>
        internal void Clear()
        {
            // Notifies even when the bag was already empty.
            _dictionary.Clear();
            RaiseChangedEvent();
        }

        /// <summary>
        /// Used to manually send PropertyChanged(string.Empty event).
        /// </summary>
        internal void RaiseChangedEvent()
        {
            // An empty name tells INPC listeners that every property may have changed.
            OnPropertyChanged(String.Empty);
        }

        internal void ClearEventBindings()
        {
            // Drops every subscriber, including those added through the PropertyChanged event.
            _propertyChangedEventHandlers.Clear();
        }

        private void OnPropertyChanged(string propertyName)
        {
            var arg = new PropertyChangedEventArgs(propertyName);
            // Iterates over a copy so that handlers may subscribe or unsubscribe during delivery.
            foreach (Pair<object, PropertyChangedEventHandler> valuePair in _propertyChangedEventHandlers.ToArray())
            {
                // If within a transaction, we want to wait until all state is successfully committed back to the model
                // before we allow events to propagate.  Ideally, we should delay until the transaction is fully committed.
                // but even if the subsequent operations fail, the model will be rolled back before the event is
                // handled in the UI.
                if (Transaction.Current.State == TransactionState.Committing)
                {
                    // While the transaction is committing, delivery waits for Completed, so a
                    // rollback is applied before listeners run.
                    Transaction.Current.Completed += (ss, ee) => valuePair.Second(valuePair.First, arg);
                }
                else
                {
                    valuePair.Second(valuePair.First, arg);
                }
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The bag itself is recorded as the sender, so handlers added here see the bag as the
            // source.
            add { this.AddPropertyChangedHandler(this, value); }
            remove { this.RemovePropertyChangedHandler(this, value); }
        }

        public void AddPropertyChangedHandler(object sender, PropertyChangedEventHandler handler)
        {
            _propertyChangedEventHandlers.Add(new Pair<object, PropertyChangedEventHandler>(sender, handler));
        }

        public void RemovePropertyChangedHandler(object sender, PropertyChangedEventHandler handler)
        {
            // List.Remove drops only the first matching pair and does nothing if none matches.
            _propertyChangedEventHandlers.Remove(new Pair<object, PropertyChangedEventHandler>(sender, handler));
        }
    }
}
