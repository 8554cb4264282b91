/*
 * Holds the State setting of one policy in a TransactionalPropertyBag, reading and writing it
 * under the key "State" and forwarding PropertyChanged subscriptions to the bag. The constructor
 * wires Validate to the bag's Preparing event.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Automatic client reconnect" policy.
    public sealed class AutoClientReconnect : INotifyPropertyChanged
    {
        public AutoClientReconnect()
        {
            _properties = new TransactionalPropertyBag(this);
            // Hooking Preparing here means Validate runs each time the bag raises that event.
            _properties.Preparing += (s, e) => Validate();
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            set { _properties.Set("State", value); }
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
