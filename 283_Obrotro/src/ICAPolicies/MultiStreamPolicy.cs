/*
 * Holds a single State under the key "State" in a TransactionalPropertyBag, which also keeps the
 * PropertyChanged handlers. The constructor makes the bag's Preparing event call Validate.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICAPolicies
{
    public sealed class MultiStreamPolicy : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;
        
        public MultiStreamPolicy()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public State State
        {
            get { return _properties.Get<State>("State"); }
            set { _properties.Set("State", value); }
        }
        
        /// <summary>
        /// Handlers are stored by the bag, not in a field of this class, and each add or remove
        /// passes this instance along with the handler.
        /// </summary>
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
