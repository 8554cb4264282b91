/*
 * Stores a State value and a logging option for one policy in a TransactionalPropertyBag under the
 * keys "State" and "Value". Getters and setters go straight through the bag with no checks, and
 * subscribing to PropertyChanged hands the handler to the bag along with this instance.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Automatic client reconnect logging" policy.
    public sealed class AutoClientReconnectLogging : INotifyPropertyChanged
    {
        public AutoClientReconnectLogging()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate is bound to Preparing, so it is called whenever the bag raises that event.
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public AutoClientReconnectLoggingOption Value
        {
            get { return _properties.Get<AutoClientReconnectLoggingOption>("Value"); }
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
