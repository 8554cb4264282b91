/*
 * Holds one StateAllowed setting in a TransactionalPropertyBag under "State". PropertyChanged add
 * and remove go to the bag, and Validate runs whenever the bag raises Preparing.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class ComboboxRemoting : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public ComboboxRemoting()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            // Writes go through the bag rather than a field, so the bag sees every change made to
            // State.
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
