/*
 * Holds the linger terminate timer as a State plus a non-negative integer Value, both kept under
 * string keys in a TransactionalPropertyBag that also stores the PropertyChanged handlers. The
 * constructor makes the bag's Preparing event call Validate.
 */
using System;

using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;
using Obrotro.ShadowPolicyUI.Properties;

namespace Obrotro.ICAPolicies
{
    public sealed class LingerTerminateTimerInterval : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;
        
        public LingerTerminateTimerInterval()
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
                // The check runs before Set, so a negative value throws and never reaches the bag,
                // while zero passes and is stored.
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
