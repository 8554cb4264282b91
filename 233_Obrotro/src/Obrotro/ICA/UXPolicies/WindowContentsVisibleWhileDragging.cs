/*
 * Holds one StateAllowed setting, stored in a TransactionalPropertyBag under "State".
 * Subscriptions to PropertyChanged are kept in the bag, and the bag's Preparing event calls
 * Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class WindowContentsVisibleWhileDragging : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public WindowContentsVisibleWhileDragging()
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
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        /// <summary>
        /// Runs from the Preparing handler set in the constructor, so any check added here runs
        /// whenever the bag raises Preparing.
        /// </summary>
        public void Validate() {}
    }
}
