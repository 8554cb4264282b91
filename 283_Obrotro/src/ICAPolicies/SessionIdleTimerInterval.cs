/*
 * Holds a State and a non-negative int Value, both kept in a TransactionalPropertyBag under fixed
 * key names. The Value setter enforces the lower bound, and the bag's Preparing event triggers
 * Validate. Subscriptions to PropertyChanged are delegated to the bag together with this instance.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
using Obrotro.ShadowPolicyUI.Properties;

namespace Obrotro.ICAPolicies
{
    public sealed class SessionIdleTimerInterval : INotifyPropertyChanged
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
                // Any value of 0 or more is stored. For example, -3 throws
                // InvalidOperationException and Set is not called.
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
        /// Stores State and Value under "State" and "Value", and these keys must match in each
        /// getter and setter.
        /// </summary>
        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionIdleTimerInterval()
        {
            // Must be assigned before the Preparing handler is attached, since that handler is
            // attached to this bag.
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
            // Handlers live in the bag, and this object is passed as the sender for notifications.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
