using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the non-published-program-launching setting as a single State value. The value is
    /// stored in a transactional property bag that validates when preparing.
    /// </summary>
    public sealed class NonPublishedProgramLaunching : INotifyPropertyChanged
    {
        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public NonPublishedProgramLaunching()
        {
            this._properties = new TransactionalPropertyBag(this);

            // We want to validate all properties at once, because the non-default-ness of one
            // property can be dependent upon another
            this._properties.Preparing += new EventHandler<EventArgs>(delegate { this.Validate(); });
        }

        #endregion // Constructor

        #region Properties

        public State State
        {
            // "State" is the bag key. The getter and setter must stay in step on it.
            get { return this._properties.Get<State>("State"); }
            set { this._properties.Set<State>("State", value); }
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
            // Subscriptions are forwarded to the bag, so notifications follow its transactional
            // writes.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
