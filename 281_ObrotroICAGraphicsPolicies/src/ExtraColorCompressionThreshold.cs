/*
 * Stores one policy setting as a StateDefault State and an int Value in a
 * TransactionalPropertyBag, with the Value setter rejecting out-of-range input. The bag's
 * Preparing event calls the empty Validate. PropertyChanged subscriptions are registered on the
 * bag together with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.GraphicsPolicies.Properties;
using System;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class ExtraColorCompressionThreshold : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public ExtraColorCompressionThreshold()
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
                // The range is 0 to 4294967 inclusive. For example, -1 throws, 0 and 4294967 are
                // stored, and 4294968 throws. The exception comes before Set, so a failed
                // assignment leaves the stored value untouched.
                if ((value < 0) || (value > 4294967))
                {
                    throw new InvalidOperationException(Resources.ExtraColorCompressionThreshold_ValidationMessage);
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
