/*
 * Keeps only a State for one policy setting, stored in a TransactionalPropertyBag under "State";
 * there is no Value. PropertyChanged subscriptions are handed to the bag along with this instance.
 * The bag's Preparing event calls Validate, whose body is empty.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class MovingImageCompressionConfiguration : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public MovingImageCompressionConfiguration()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public State State
        {
            get { return _properties.Get<State>("State"); }
            set { _properties.Set<State>("State", value); }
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
