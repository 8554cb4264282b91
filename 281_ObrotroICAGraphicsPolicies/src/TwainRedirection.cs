/*
 * Holds only a State for one policy setting, typed StateAllowed rather than State or StateDefault.
 * It is kept in a TransactionalPropertyBag under "State". PropertyChanged subscriptions go to the
 * bag with this instance, and the bag's Preparing event calls the empty Validate.
 */
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.GraphicsPolicies
{
    public sealed class TwainRedirection : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public TwainRedirection()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            set { _properties.Set<StateAllowed>("State", value); }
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
