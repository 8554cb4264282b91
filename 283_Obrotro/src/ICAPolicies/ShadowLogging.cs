using System;
using System.ComponentModel;

using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the shadow-logging setting as a single State value. The value is stored in a
    /// transactional property bag so edits can be prepared and committed together.
    /// </summary>
    public sealed class ShadowLogging : INotifyPropertyChanged
    {
        #region Properties

        public State State
        {
            // The "State" key names the bag entry. Setter and getter must agree on it.
            get { return this._properties.Get<State>("State"); }
            set { this._properties.Set<State>("State", value); }
        }

        #endregion // Properties

        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public ShadowLogging()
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
            // Handlers attach to the bag, which reports this object as the sender.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
