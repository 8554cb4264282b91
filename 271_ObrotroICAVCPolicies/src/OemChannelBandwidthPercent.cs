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
    ///     A percentage value to limit the bandwidth of ICA Virtual Channels.
    /// </summary>
    public sealed class OemChannelBandwidthPercent : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        /// <summary>
        ///     Returns an instance of this computer setting.
        /// </summary>
        public OemChannelBandwidthPercent()
        {
            // All reads and writes go through the transactional bag, which owns both the stored
            // values and the change notifications.
            _properties = new TransactionalPropertyBag(this);
            // Preparing fires before the bag commits a transaction, so any checks added to
            // Validate will run at that point.
            _properties.Preparing += (s, e) => Validate();
        }

        /// <summary>
        ///     The state of the setting.
        /// </summary>
        public StateDefault State
        {
            get
            {
                return _properties.Get<StateDefault>(() => State);
            }
            set
            {
                _properties.Set(() => State, value);
            }
        }

        /// <summary>
        ///     The bandwidth limit as a percentage.
        /// </summary>
        public int Value
        {
            get
            {
                return _properties.Get<int>(() => Value);
            }
            set
            {
                // Both ends are inclusive: 0 and 100 are accepted, while -1 or 101 throw.
                if (value < 0 || value > 100)
                {
                    // The range check comes before Set, so an out-of-range value is never recorded
                    // and no PropertyChanged event is raised.
                    throw new InvalidOperationException(Resources.Percentage_ValidationMessage);
                }

                // The expression identifies the property to the bag, so Get and Set must name the
                // same member.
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
