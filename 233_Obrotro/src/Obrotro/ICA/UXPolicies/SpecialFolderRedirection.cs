/*
 * Holds one StateAllowed setting in a TransactionalPropertyBag under "State". PropertyChanged
 * subscribers go to the bag, and the bag's Preparing event runs Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class SpecialFolderRedirection : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public SpecialFolderRedirection()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            // Both accessors use the same key string, so a mismatch between them would read and
            // write different entries.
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
