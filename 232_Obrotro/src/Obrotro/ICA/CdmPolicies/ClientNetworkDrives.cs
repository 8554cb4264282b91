using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Network drive redirection policy.
    /// </summary>
    public sealed class ClientNetworkDrives : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// The bag holds this object's values; no property keeps its own field.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientNetworkDrives()
        {
            _properties = new TransactionalPropertyBag(this);
            // Each Preparing event from the bag calls Validate, so checks written there apply
            // whenever the bag prepares.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether network drive redirection is allowed or prohibited.
        /// </summary>
        public StateAllowed State
        {
            // The "State" key is a plain string shared by getter and setter; a typo in either one
            // splits them into two separate entries.
            get { return _properties.Get<StateAllowed>("State"); }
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
                // The bag keeps the subscriptions; remove has effect only for a handler previously
                // passed to add.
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
