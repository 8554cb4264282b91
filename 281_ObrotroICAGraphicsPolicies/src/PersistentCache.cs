/*
 * Stores one policy setting as a StateDefault State and an int Value in a TransactionalPropertyBag
 * under the keys "State" and "Value". The bag's Preparing event calls Validate, which checks
 * nothing. PropertyChanged handlers go to the bag with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class PersistentCache : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public PersistentCache()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return _properties.Get<int>("Value"); }
            // Unlike the range-checked int settings, this setter stores any int, so zero and
            // negative values pass through unchanged.
            set { _properties.Set<int>("Value", value); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}
