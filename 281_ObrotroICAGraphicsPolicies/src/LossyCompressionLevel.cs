/*
 * Stores one policy setting as a StateDefault State and a LossyCompressionLevelOption Value in a
 * TransactionalPropertyBag keyed "State" and "Value". The bag's Preparing event calls Validate.
 * Handlers added to PropertyChanged are registered on the bag together with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class LossyCompressionLevel : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public LossyCompressionLevel()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public LossyCompressionLevelOption Value
        {
            get { return _properties.Get<LossyCompressionLevelOption>("Value"); }
            // The setter performs no check, so any enum value is stored, including an integer cast
            // to LossyCompressionLevelOption that names no member.
            set { _properties.Set<LossyCompressionLevelOption>("Value", value); }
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
