using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;


namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the session reliability connections setting as a single State value. The value is
    /// stored in a transactional property bag that validates when preparing.
    /// </summary>
    public sealed class SessionReliabilityConnections : INotifyPropertyChanged 
    {
        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionReliabilityConnections()
        {
            this._properties = new TransactionalPropertyBag(this);

            // We want to validate all properties at once, because the non-default-ness of one
            // property can be dependent upon another
            this._properties.Preparing += new EventHandler<EventArgs>(delegate { this.Validate(); });
        }

        #endregion // Constructor

        #region Properties

        public StateAllowed State
        {
            // The getter and setter share the "State" key. The bag stores values by this name.
            get { return this._properties.Get<StateAllowed>("State"); }
            set { this._properties.Set<StateAllowed>("State", value); }
        }

        #endregion // Properties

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
