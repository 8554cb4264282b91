/*
 * Stores one policy setting as a StateDefault State and a ProgressiveCompressionLevelOption Value
 * in a TransactionalPropertyBag keyed "State" and "Value". The bag's Preparing event runs
 * Validate. PropertyChanged subscriptions are registered on the bag together with this instance.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class ProgressiveCompressionLevel : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public ProgressiveCompressionLevel()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public ProgressiveCompressionLevelOption Value
        {
            get { return _properties.Get<ProgressiveCompressionLevelOption>("Value"); }
            // No check runs before storing, so any ProgressiveCompressionLevelOption value is kept
            // as given, including an integer cast that names no member.
            set { _properties.Set<ProgressiveCompressionLevelOption>("Value", value); }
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
