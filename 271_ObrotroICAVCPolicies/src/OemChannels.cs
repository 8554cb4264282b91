#region

using System.ComponentModel;
using System.Linq.Expressions;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;

#endregion

namespace Obrotro.ICA.VCPolicies
{
    /// <summary>
    ///     Allows Obrotro Worker or External Executable virtual channel drivers to
    ///     execute on the client device.
    /// </summary>
    public sealed class OemChannels : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        /// <summary>
        ///     Returns an instance of this computer setting.
        /// </summary>
        public OemChannels()
        {
            // The state lives in the transactional bag, so a change is recorded in the transaction
            // and raises a notification.
            _properties = new TransactionalPropertyBag(this);
            // Validation is wired to Preparing so it runs before a commit, although Validate
            // currently checks nothing.
            _properties.Preparing += (s, e) => Validate();
        }

        /// <summary>
        ///     The state of the setting.
        /// </summary>
        public StateAllowed State
        {
            get
            {
                return _properties.Get<StateAllowed>(() => State);
            }
            set
            {
                // No range check is made here; any StateAllowed value, including an undefined
                // cast, is stored as given.
                _properties.Set(() => State, value);
            }
        }

        /// <summary>
        ///     Occurs when a change is made to the settings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Subscriptions are forwarded to the bag, which raises the event with this object
                // as the sender.
                _properties.AddPropertyChangedHandler(this, value);
            }
            remove
            {
                _properties.RemovePropertyChangedHandler(this, value);
            }
        }

        /// <summary>
        ///     Re-validates the settings.
        /// </summary>
        public void Validate()
        {
            //no validation
        }
    }
}
