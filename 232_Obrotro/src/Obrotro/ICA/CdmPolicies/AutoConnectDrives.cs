using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Auto Connect Client drives policy.
    /// </summary>
    public sealed class AutoConnectDrives : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// Every property value of this object is kept in this bag, not in fields of the class.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoConnectDrives()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate is tied to the bag's Preparing event, so any check added to it runs each
            // time the bag prepares.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether client drives should connect at a session start.
        /// </summary>
        public State State
        {
            // The getter and setter must use the same "State" key; renaming the property leaves
            // the key unchanged.
            get { return _properties.Get<State>("State"); }
            set { _properties.Set("State", value); }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Event that is raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _properties.AddPropertyChangedHandler(this, value);
            }

            remove
            {
                _properties.RemovePropertyChangedHandler(this, value);
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validates the object.
        /// </summary>
        public void Validate()
        {
        }

        #endregion
    }
}
