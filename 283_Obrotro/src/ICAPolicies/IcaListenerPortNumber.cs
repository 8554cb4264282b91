/*
 * Holds a policy setting made of a State and an int port Value, both stored in a
 * TransactionalPropertyBag and read or written by key name. The Value setter does the range check,
 * and the bag's Preparing event runs Validate. PropertyChanged subscriptions are handed to the bag
 * with this object as the sender.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
using Obrotro.ShadowPolicyUI.Properties;

namespace Obrotro.ICAPolicies
{
    public sealed class IcaListenerPortNumber : INotifyPropertyChanged
    {
        #region Raw Data

        /// <summary>
        /// Holds State and Value under the keys "State" and "Value", so the getter and setter of
        /// each property must use the same key string.
        /// </summary>
        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public IcaListenerPortNumber()
        {
            this._properties = new TransactionalPropertyBag(this);

            // We want to validate all properties at once, because the non-default-ness of one
            // property can be dependent upon another
            this._properties.Preparing += new EventHandler<EventArgs>(delegate { this.Validate(); });
        }

        #endregion // Constructor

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
                // Accepts the TCP port range 0 to 65535. For example, 65536 or -1 throws
                // InvalidOperationException before Set is reached, so the stored value stays as it
                // was.
                if (value < 0 || value > 65535)
                {
                    throw new InvalidOperationException(Resources.TCPPort_ValidationMessage);
                }
                this._properties.Set<int>("Value", value);
            }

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
            // Handlers are registered with the bag, passing this instance, rather than kept in an
            // event field of this class.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
