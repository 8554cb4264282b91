/*
 * Stores one policy setting as a StateDefault State and an int Value in a
 * TransactionalPropertyBag, and checks the Value's range in its setter before storing it. The
 * bag's Preparing event calls the empty Validate. PropertyChanged subscriptions go to the bag with
 * this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.GraphicsPolicies.Properties;
using System;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class DisplayMemoryLimit : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public DisplayMemoryLimit()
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
                // The range is 128 to 131072 inclusive. For example, 127 throws, 128 and 131072
                // are stored, and 131073 throws. Rejection happens before Set, so the bag keeps
                // its earlier value.
                if (value < 128 || value > 131072)
                {
                    throw new InvalidOperationException(Resources.MaxDisplayMemory_ValidationMessage);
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
