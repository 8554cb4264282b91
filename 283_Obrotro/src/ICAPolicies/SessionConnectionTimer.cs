using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;

namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the session connection timer setting as a single State value. The value is stored in a
    /// transactional property bag that validates when preparing.
    /// </summary>
    public sealed class SessionConnectionTimer : INotifyPropertyChanged 
    {
        #region Properties

        public State State
        {
            // "State" is the bag key shared by the getter and setter. Both must use the same key.
            get { return this._properties.Get<State>("State"); }
            set { this._properties.Set<State>("State", value); }
        }

        #endregion // Properties

        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionConnectionTimer()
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
            // Subscribers attach to the bag, which reports this object as the sender of the
            // change.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
