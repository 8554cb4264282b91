/*
 * Holds one StateAllowed setting in a TransactionalPropertyBag under "State". PropertyChanged
 * handlers are kept by that bag, and the bag's Preparing event runs Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class AllowLocationServices : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public AllowLocationServices()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            // This key must match the getter's "State", since both read and write the same bag
            // entry.
            set { _properties.Set<StateAllowed>("State", value); }
        }

        #region Reporting changes

        public event PropertyChangedEventHandler PropertyChanged
        {
            // No delegate field exists here: each handler is handed to the bag together with this
            // object.
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        public void Validate() {}
    }
}
