using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Removable drive redirection policy.
    /// </summary>
    public sealed class ClientRemoveableDrives : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// Every value of this object is stored in this bag rather than in fields of the class.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientRemoveableDrives()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate is wired to the bag's Preparing event, so any check added to Validate runs
            // each time the bag prepares.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether removable drive redirection is allowed or prohibited.
        /// </summary>
        public StateAllowed State
        {
            // The value is a StateAllowed stored under "State"; getter and setter must agree on
            // both the key and the type.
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
                // Subscribers are recorded in the bag, not in a delegate field here.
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
