using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Hard drive redirection policy.
    /// </summary>
    public sealed class ClientFixedDrives : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// This bag is the only store for the object's values, and the State property reads and
        /// writes through it.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientFixedDrives()
        {
            _properties = new TransactionalPropertyBag(this);
            // Hooking Validate to Preparing means any check later written in Validate takes part
            // in each prepare step.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether hard disk drive redirection is allowed or prohibited.
        /// </summary>
        public StateAllowed State
        {
            // Get must ask for StateAllowed under the same "State" key the setter uses, or the
            // stored value is not read back.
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
