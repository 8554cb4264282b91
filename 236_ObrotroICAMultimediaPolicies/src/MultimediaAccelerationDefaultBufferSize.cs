namespace Obrotro.ICA.MultimediaPolicies {
    using System;
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/Multimedia acceleration/Default buffer size
    /// </summary>
    public sealed class MultimediaAccelerationDefaultBufferSize : INotifyPropertyChanged {

        /// <summary>
        /// Holds State and Value, so both commit or roll back together.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public MultimediaAccelerationDefaultBufferSize() {
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();
        }

        
        /// <summary>
        /// Default State for Multimedia/Multimedia acceleration/Default buffer size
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
        /// The numeric value for Multimedia/Multimedia acceleration/Default buffer size
        /// </summary>
        public Int32 Value {
            get {
                return _properties.Get<Int32>("Value");
            }
            // Range is checked here, at assignment, not at prepare time.
            set {
                // Accepts 1 to 10 inclusive: 1 and 10 are stored, 0 and 11 throw. The throw comes
                // before Set, so the stored value stays unchanged and no change is notified.
                if (value < 1 || value > 10) {
                    throw new InvalidOperationException(Properties.Resources.RAVEBufferSize_ValidationMessage);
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
