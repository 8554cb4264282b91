using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using CDMPoliciesDataObj.Properties;

namespace Obrotro.ICA.CdmPolicies
{
    /// <summary>
    /// Data object for the Make client drives read-only policy.
    /// </summary>
    public sealed class ReadOnlyMappedDrive : INotifyPropertyChanged
    {
        #region Instance Data

        /// <summary>
        /// All values of this object are kept in this bag, not in fields of the class.
        /// </summary>
        private TransactionalPropertyBag _properties;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReadOnlyMappedDrive()
        {
            _properties = new TransactionalPropertyBag(this);
            // The Preparing handler calls Validate, so checks added to Validate run each time the
            // bag prepares.
            _properties.Preparing += (s, e) => Validate();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether drives mapped by a user are forced to be mapped as read-only.
        /// </summary>
        public State State
        {
            // The getter and setter share the string key "State" and the State type; changing one
            // without the other splits them.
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
                // Subscriptions live in the bag rather than in a delegate field of this class.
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
