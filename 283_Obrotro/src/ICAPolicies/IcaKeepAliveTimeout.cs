/*
 * Holds a State and an integer Value for one policy in a TransactionalPropertyBag keyed "State"
 * and "Value". The Value setter only lets through numbers from 1 to 3600, while State goes
 * straight to the bag. Handlers for PropertyChanged are registered with the bag along with this
 * instance.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "ICA keep alive timeout" policy.
    public sealed class IcaKeepAliveTimeout : INotifyPropertyChanged
    {
        public IcaKeepAliveTimeout()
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
                // Both bounds are inclusive: 1 and 3600 are stored, while 0 or 3601 throws
                // InvalidOperationException and leaves the old value in the bag.
                if (value < 1 || value > 3600)
                {
                    throw new InvalidOperationException(ShadowPolicyUI.Properties.Resources.KeepAliveTimeout_ValidationMessage);                    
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
