/*
 * Holds a State and an int Value that must not be negative, both stored by key in a
 * TransactionalPropertyBag. The Value setter rejects values below zero, and Validate runs when the
 * bag raises Preparing. PropertyChanged subscriptions are passed through to the bag with this
 * object as the sender.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
using Obrotro.ShadowPolicyUI.Properties;


namespace Obrotro.ICAPolicies
{
    public sealed class SessionReliabilityTimeout : INotifyPropertyChanged
    {
        #region Properties

        public StateDefault State
        {
            get { return this._properties.Get<StateDefault>("State"); }
            set { this._properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return this._properties.Get<int>("Value"); }
            set
            {
                // There is no upper limit. 0 is valid, and -1 throws InvalidOperationException
                // without reaching Set, so the old value is kept.
                if (value < 0)
                {
                    throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                }
                this._properties.Set<int>("Value", value);
            }
        }

        #endregion // Properties

        #region Raw Data

        /// <summary>
        /// Backs both properties through the key strings "State" and "Value".
        /// </summary>
        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionReliabilityTimeout()
        {
            // The bag is needed before the Preparing handler can be attached and before any
            // property is accessed.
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
            // The bag stores the handlers and reports this instance as the sender.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
