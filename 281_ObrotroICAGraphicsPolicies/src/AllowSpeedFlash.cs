/*
 * Stores one policy setting as a StateDefault State and a FlashOptimization Value inside a
 * TransactionalPropertyBag, keyed by the strings "State" and "Value" rather than held in fields.
 * The bag's Preparing event calls Validate. PropertyChanged subscriptions are handed to the same
 * bag together with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class AllowSpeedFlash : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public AllowSpeedFlash()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate has an empty body, so this hook adds no checks for this class.
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public FlashOptimization Value
        {
            get { return _properties.Get<FlashOptimization>("Value"); }
            set { _properties.Set<FlashOptimization>("Value", value); }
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
