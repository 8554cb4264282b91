/*
 * Holds a State and an int Value that may not be negative, both stored by key in a
 * TransactionalPropertyBag. The setter does the range check, and Validate is hooked to the bag's
 * Preparing event. Property-change handlers are forwarded to the bag along with this instance.
 */
#region Using directives

using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
using Obrotro.ShadowPolicyUI.Properties;

#endregion // Using directives

namespace Obrotro.ICAPolicies
{
    public sealed class SessionConnectionTimerInterval : INotifyPropertyChanged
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
                // 0 and every positive int pass. A negative value such as -10 throws
                // InvalidOperationException before Set, so the bag keeps its old value.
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
        /// Backs both properties through the key strings "State" and "Value". A mismatch between a
        /// getter's key and its setter's key would split one property into two entries.
        /// </summary>
        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionConnectionTimerInterval()
        {
            // Created before the Preparing subscription, which needs the bag instance to attach
            // to.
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
            // Subscriptions are kept by the bag, not by a field here, and this object is passed as
            // the sender.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
