/*
 * Holds one StateAllowed setting in a TransactionalPropertyBag entry named "State".
 * PropertyChanged handlers are added to and removed from the bag, and Preparing runs Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class MobileDesktop : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public MobileDesktop()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            set { _properties.Set<StateAllowed>("State", value); }
        }

        #region Reporting changes

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            // Removal also goes through the bag, with this instance passed to it, just as add
            // does.
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        public void Validate() {}
    }
}
