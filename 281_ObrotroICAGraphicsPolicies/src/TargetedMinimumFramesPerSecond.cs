/*
 * Stores one policy setting as a StateDefault State and an int Value in a
 * TransactionalPropertyBag, with the Value setter enforcing a narrow range. The bag's Preparing
 * event calls the empty Validate. PropertyChanged handlers are registered on the bag with this
 * instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.GraphicsPolicies.Properties;
using System;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class TargetedMinimumFramesPerSecond : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public TargetedMinimumFramesPerSecond()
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
                // The range is 5 to 20 inclusive. For example, 4 throws, 5 and 20 are stored, and
                // 21 throws. The exception is raised before Set, so the previously stored value
                // stays in the bag.
                if ((value < 5) || (value > 20))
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
