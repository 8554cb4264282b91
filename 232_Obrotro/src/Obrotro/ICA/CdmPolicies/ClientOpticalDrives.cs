using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the CD-ROM drive redirection policy.
    /// </summary>
    public sealed class ClientOpticalDrives : INotifyPropertyChanged
    {
        #region Instance Data

        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ClientOpticalDrives()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate runs on every Preparing event raised by the bag, so checks placed in it
            // apply whenever the bag prepares.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether CD-ROM drive redirection is allowed or prohibited.
        /// </summary>
        public StateAllowed State
        {
            // The type argument must stay StateAllowed, the type the setter stores under "State";
            // the Enabled/Disabled State enum is a different type.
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
                // Subscriptions are held by the bag, not by a delegate field here, so remove must
                // pass the same handler that add received.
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
