/*
 * Wraps the State and Value settings of one policy in a TransactionalPropertyBag keyed by the
 * strings "State" and "Value". Each accessor reads or writes through the bag, and PropertyChanged
 * handlers are registered with the bag together with this object. The constructor wires Validate
 * to the bag's Preparing event.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Automatic client reconnect and authentication" policy.
    public sealed class AutoClientReconnectAuthenticationRequired : INotifyPropertyChanged
    {
        public AutoClientReconnectAuthenticationRequired()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public AutoClientReconnectAuthentication Value
        {
            // The key string must match the one used in the setter, since both address the same
            // bag entry.
            get { return _properties.Get<AutoClientReconnectAuthentication>("Value"); }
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
