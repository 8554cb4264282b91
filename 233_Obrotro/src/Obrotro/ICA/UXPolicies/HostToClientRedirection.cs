/*
 * Holds one State setting in a TransactionalPropertyBag under the key "State". PropertyChanged
 * subscriptions are forwarded to the bag, and the bag's Preparing event invokes Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class HostToClientRedirection : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public HostToClientRedirection()
        {
            _properties = new TransactionalPropertyBag(this);
            // The handler subscribes after construction of the bag, so Validate runs on each
            // Preparing.
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public State State
        {
            get { return _properties.Get<State>("State"); }
            set { _properties.Set<State>("State", value); }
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
