/*
 * Holds one timeout policy as a State plus a non-negative integer Value, both stored under string
 * keys in a TransactionalPropertyBag that also keeps the PropertyChanged handlers. The constructor
 * hooks Validate to the bag's Preparing event.
 */
using System;

using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;
using Obrotro.ShadowPolicyUI.Properties;

namespace Obrotro.ICAPolicies
{
    public sealed class IcaListenerTimeout : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;
        
        public IcaListenerTimeout()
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
            get {
                return _properties.Get<Int32>("Value"); }
            set {
                // A negative input throws before the bag is touched, so a rejected set leaves the
                // stored value as it was; zero is accepted.
                if (value < 0) throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                _properties.Set("Value", value);}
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
