#region Using directives

using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;

#endregion // Using directives

namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the session disconnect timer setting as a single State value. The value is stored in a
    /// transactional property bag so changes can be prepared and committed.
    /// </summary>
    public sealed class SessionDisconnectTimer : INotifyPropertyChanged 
    {
        #region Properties

        public State State
        {
            // Getter and setter share the "State" key. A different key would create a separate
            // entry.
            get { return this._properties.Get<State>("State"); }
            set { this._properties.Set<State>("State", value); }
        }

        #endregion // Properties

        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionDisconnectTimer()
        {
            this._properties = new TransactionalPropertyBag(this);

            // We want to validate all properties at once, because the non-default-ness of one
            // property can be dependent upon another
            this._properties.Preparing += new EventHandler<EventArgs>(delegate { this.Validate(); });
        }

        #endregion // Constructor

        #region Validation

        ///<summary>
        /// Throws an exception if the holder is in an invalid state.
        ///</summary>
        public void Validate()
        {
        }

        #endregion  // Validation

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions go to the bag, which raises PropertyChanged with this object as the
            // sender.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
