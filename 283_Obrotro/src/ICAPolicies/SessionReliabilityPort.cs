/*
 * Holds a policy setting made of a State and an int port Value, kept by key name in a
 * TransactionalPropertyBag. The setter limits Value to the port range, and the bag's Preparing
 * event runs Validate. PropertyChanged handlers are registered with the bag using this object as
 * the sender.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
using Obrotro.ShadowPolicyUI.Properties;

namespace Obrotro.ICAPolicies
{
    public sealed class SessionReliabilityPort : INotifyPropertyChanged 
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
                // Allows 0 to 65535 inclusive. For example, 70000 or -5 throws
                // InvalidOperationException before Set, leaving the stored port unchanged.
                if (value < 0 || value > 65535)
                {
                    throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                }
                this._properties.Set<int>("Value", value);
            }
        }

        #endregion // Properties

        #region Raw Data

        /// <summary>
        /// The keys "State" and "Value" used by the accessors identify the entries in this bag.
        /// </summary>
        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public SessionReliabilityPort()
        {
            // Created first, because the Preparing subscription on the following line attaches to
            // it.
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
            // This class has no handler list of its own. The bag holds the handlers and is told
            // the sender is this instance.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
