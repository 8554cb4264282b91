/*
 * Holds a State and a KeepAlive Value for one policy in a TransactionalPropertyBag under the keys
 * "State" and "Value", with no range checks on either. PropertyChanged subscriptions go to the bag
 * together with this instance, and Validate is attached to the bag's Preparing event.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "ICA keep alives" policy.
    public sealed class IcaKeepAlives : INotifyPropertyChanged
    {
        public IcaKeepAlives()
        {
            _properties = new TransactionalPropertyBag(this);
            // The lambda ignores the event arguments and just calls Validate.
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public KeepAlive Value
        {
            get { return _properties.Get<KeepAlive>("Value"); }
            set { _properties.Set("Value", value); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }

        private TransactionalPropertyBag _properties;
    }
}
