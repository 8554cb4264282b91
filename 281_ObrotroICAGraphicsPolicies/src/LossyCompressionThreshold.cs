/*
 * Stores one policy setting as a StateDefault State and an int Value in a
 * TransactionalPropertyBag, with a range check in the Value setter. The bag's Preparing event
 * calls the empty Validate. PropertyChanged subscriptions go to the bag along with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.GraphicsPolicies.Properties;
using System;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class LossyCompressionThreshold : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public LossyCompressionThreshold()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return _properties.Get<int>("Value"); }
            set
            {
                // Only negative input throws here. For example, -1 fails, while 0 and int.MaxValue
                // are stored. The throw comes before Set, so a rejected value leaves the bag's
                // earlier value in place.
                if ((value < 0) || (value > int.MaxValue))
                {
                    throw new InvalidOperationException(Resources.SSRange_ValidationMessage);
                }

                _properties.Set<int>("Value", value);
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
    }
}
