#region

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;

#endregion

namespace Obrotro.ICA.VCPolicies
{
    /// <summary>
    ///     A value in kbps to limit the bandwidth of ICA Virtual Channels.
    /// </summary>
    public sealed class OemChannelBandwidthLimit : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        /// <summary>
        ///     Returns an instance of this computer setting.
        /// </summary>
        public OemChannelBandwidthLimit()
        {
            // Every property is stored in this bag, so reads and writes go through its transaction
            // rather than through backing fields.
            _properties = new TransactionalPropertyBag(this);
            // Validation is hooked to the bag's Preparing event so it runs before changes are
            // committed; Validate currently checks nothing.
            _properties.Preparing += (s, e) => Validate();
        }

        /// <summary>
        ///     The state of the setting.
        /// </summary>
        public StateDefault State
        {
            get
            {
                // The lambda names the property to the bag; renaming the property changes the key
                // it is stored under.
                return _properties.Get<StateDefault>(() => State);
            }
            set
            {
                _properties.Set(() => State, value);
            }
        }

        /// <summary>
        ///     The bandwidth limit in kbps.
        /// </summary>
        public int Value
        {
            get
            {
                return _properties.Get<int>(() => Value);
            }
            set
            {
                // Only negative numbers are refused, so zero and int.MaxValue are both accepted as
                // kbps limits.
                if (value < 0)
                {
                    // The throw happens before Set, so a rejected value leaves the stored value
                    // unchanged and raises no change notification.
                    throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                }

                _properties.Set(() => Value, value);
            }
        }

        /// <summary>
        ///     Occurs when a change is made to the settings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Handlers are kept by the bag rather than in a local delegate field, so
                // notifications come from the bag when it records a change.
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
