/*
 * Holds a State and an EncryptionLevel Value for one policy in a TransactionalPropertyBag keyed
 * "State" and "Value". Accessors read and write through the bag without checks, PropertyChanged
 * handlers are passed to the bag with this instance, and the constructor ties Validate to the
 * bag's Preparing event.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Minimum encryption level" policy.
    public sealed class MinimumEncryptionLevel : INotifyPropertyChanged
    {
        public MinimumEncryptionLevel()
        {
            // The bag must exist before Preparing can be hooked and before any property is read.
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public EncryptionLevel Value
        {
            get { return _properties.Get<EncryptionLevel>("Value"); }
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
