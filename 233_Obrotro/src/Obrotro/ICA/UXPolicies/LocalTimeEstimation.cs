/*
 * Holds one State setting, kept in a TransactionalPropertyBag entry named "State". Handlers for
 * PropertyChanged are stored by the bag, and the bag's Preparing event triggers Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    public sealed class LocalTimeEstimation : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public LocalTimeEstimation()
        {
            _properties = new TransactionalPropertyBag(this);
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
            // Each handler is passed to the bag with this instance, so this class holds no
            // delegate of its own.
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        public void Validate() {}
    }
}
