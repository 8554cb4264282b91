using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Floppy drive redirection policy.
    /// </summary>
    public sealed class ClientFloppyDrives : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// All values of this object live in the bag, assigned once in the constructor.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientFloppyDrives()
        {
            _properties = new TransactionalPropertyBag(this);
            // Any check added to Validate runs whenever the bag raises Preparing, because this
            // handler calls it.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether floppy disk drive redirection is allowed or prohibited.
        /// </summary>
        public StateAllowed State
        {
            // This policy uses StateAllowed (NotConfigured, Allowed, Prohibited); the key "State"
            // and the type argument must match the setter.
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
                // Handlers go to the bag rather than a field of this class, so unsubscribing needs
                // the same handler instance.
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
