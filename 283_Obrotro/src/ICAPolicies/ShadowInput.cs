using System;
using System.ComponentModel;

using Obrotro.GroupPolicy.Utilities.Transactions;
namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the shadow-input policy setting as a single State value. The value is kept in a
    /// transactional property bag, so changes can be committed or rolled back together.
    /// </summary>
    public sealed class ShadowInput : INotifyPropertyChanged
    {
        #region Properties

        public StateAllowed State
        {
            // The "State" key must match the key used in the setter, because the bag stores values
            // by name.
            get { return this._properties.Get<StateAllowed>("State"); }
            set { this._properties.Set<StateAllowed>("State", value); }
        }

        #endregion // Properties

        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public ShadowInput()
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
            // Handlers are registered on the bag, which raises the change notifications with this
            // object as the sender.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
