/*
 * Holds one StateAllowed setting in a TransactionalPropertyBag under "State". Change subscribers
 * are registered with the bag, and the bag's Preparing event calls Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class MenuAnimation : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public MenuAnimation()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            // The key must match the getter's "State" so that both refer to the same entry.
            set { _properties.Set<StateAllowed>("State", value); }
        }

        #region Reporting changes

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        public void Validate() {}
    }
}
