namespace Obrotro.ICA.MultimediaPolicies {
    using System;
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/HDX MediaStream for Flash Player/Latency threshold for disabling flash acceleration
    /// </summary>
    public sealed class FlashLatencyThreshold : INotifyPropertyChanged {

        /// <summary>
        /// Holds State and the threshold, so both commit or roll back together.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public FlashLatencyThreshold() {
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();
        }

        
        /// <summary>
        /// Default State for Multimedia/HDX MediaStream for Flash Player/Latency threshold for disabling flash acceleration
        /// </summary>
        public StateDefault State {
            get {
                return _properties.Get<StateDefault>("State");
            }
            set {
                _properties.Set("State", value);
            }
        }

        
        /// <summary>
        /// The numeric value for Multimedia/HDX MediaStream for Flash Player/Latency threshold for disabling flash acceleration
        /// </summary>
        public Int32 Value {
            get {
                return _properties.Get<Int32>("Value");
            }
            set {
                // Accepts 0 to 5000 inclusive: 0 and 5000 are stored, -1 and 5001 throw. The check
                // runs before Set, so a rejected value leaves the stored one and raises no change.
                if (value < 0 || value > 5000) {
                    throw new InvalidOperationException(Properties.Resources.HDXFlashLatencyThreshold_ValidationMessage);
                }
                _properties.Set("Value", value);
            }
        }
        

        /// <summary>
        /// Must be Implemented for transactional behaviors
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                _properties.AddPropertyChangedHandler(this, value);
            }
            remove {
                _properties.RemovePropertyChangedHandler(this, value);
            }
        }

        /// <summary>
        /// Holds no rules, because the range is already enforced by the Value setter.
        /// </summary>
        public void Validate() {
        }
    }
}
