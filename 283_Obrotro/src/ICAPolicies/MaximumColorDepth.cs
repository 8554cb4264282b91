using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ShadowPolicyUI;
namespace Obrotro.ICAPolicies
{
    /// <summary>
    /// Holds the maximum colour depth policy: a State plus a ColorDepth Value. Both are kept in one
    /// transactional bag, so they can be prepared and committed together. Validate runs once per
    /// prepare, because one value's meaning can depend on the other.
    /// </summary>
    public sealed class MaximumColorDepth : INotifyPropertyChanged // No Dirtyable: we don't want to keep track of dirtyness
    {
        #region Properties

        public StateDefault State
        {
            get { return this._properties.Get<StateDefault>("State"); }
            set { this._properties.Set<StateDefault>("State", value); }
        }

        public ColorDepth Value
        {
            // "Value" is the bag key shared by the getter and setter. Renaming it on only one side
            // would split the storage.
            get { return this._properties.Get<ColorDepth>("Value"); }
            set { this._properties.Set<ColorDepth>("Value", value); }
        }

        #endregion // Properties

        #region Raw Data

        TransactionalPropertyBag _properties;

        #endregion // Raw Data

        #region Constructor

        public MaximumColorDepth()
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
            // Change events come from the bag, with this object as the sender.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion
    }
}
