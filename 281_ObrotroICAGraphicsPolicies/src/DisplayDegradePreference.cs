/*
 * Stores one policy setting as a StateDefault State and a DisplayDegradePreferenceOption Value in
 * a TransactionalPropertyBag under the keys "State" and "Value". The bag's Preparing event runs
 * Validate. Handlers added to PropertyChanged are registered on the bag along with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class DisplayDegradePreference : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public DisplayDegradePreference()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public DisplayDegradePreferenceOption Value
        {
            get { return _properties.Get<DisplayDegradePreferenceOption>("Value"); }
            // The key must match the getter's "Value" exactly, or writes would land in an entry
            // the getter never reads.
            set { _properties.Set<DisplayDegradePreferenceOption>("Value", value); }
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
