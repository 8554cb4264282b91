using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Use asynchronous writes policy.
    /// </summary>
    public sealed class AsynchronousWrites : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// This bag is the only storage for the object's values and is set once by the constructor.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public AsynchronousWrites()
        {
            _properties = new TransactionalPropertyBag(this);
            // Because Preparing calls Validate, any check written in Validate runs every time the
            // bag prepares.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether asynchronous writes to mapped drives are enabled or disabled.
        /// </summary>
        public State State
        {
            // This policy uses State (NotConfigured, Enabled, Disabled), not StateAllowed; the key
            // and type argument must match the setter.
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
                // The bag holds the handlers, so remove must be given the same handler instance
                // that add received.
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
