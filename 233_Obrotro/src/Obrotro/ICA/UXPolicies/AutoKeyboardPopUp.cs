/*
 * Holds one StateAllowed setting, reading and writing it through a TransactionalPropertyBag entry
 * named "State". Subscriptions to PropertyChanged go to the bag, and the bag's Preparing event
 * calls Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class AutoKeyboardPopUp : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public AutoKeyboardPopUp()
        {
            _properties = new TransactionalPropertyBag(this);
            // The handler subscribes after the bag is created, so Validate runs each time the bag
            // raises Preparing.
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
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        public void Validate() {}
    }
}
