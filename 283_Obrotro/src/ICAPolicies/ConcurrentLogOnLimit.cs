/*
 * Holds a State and an integer Value for one policy in a TransactionalPropertyBag under the keys
 * "State" and "Value". The Value setter rejects negative numbers before they reach the bag, while
 * State has no check. PropertyChanged subscriptions are handed to the bag with this instance.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Concurrent logon limit" policy.
    public sealed class ConcurrentLogOnLimit : INotifyPropertyChanged
    {
        public ConcurrentLogOnLimit()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public int Value
        {
            get { return _properties.Get<int>("Value"); }
            set { 
                // Zero is accepted, but -1 throws InvalidOperationException with the resource
                // message and the stored value stays as it was.
                if (value < 0)
                {
                    throw new InvalidOperationException(ShadowPolicyUI.Properties.Resources.NegativeValues_ValidationMessage);                    
                }
                _properties.Set("Value", value); 
            }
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
