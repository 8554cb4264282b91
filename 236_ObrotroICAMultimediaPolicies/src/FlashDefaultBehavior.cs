namespace Obrotro.ICA.MultimediaPolicies {
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/HDX MediaStream for Flash Player/Default behavior
    /// </summary>
    public sealed class FlashDefaultBehavior : INotifyPropertyChanged {

        /// <summary>
        /// Holds State and the behavior option, so both commit or roll back together.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public FlashDefaultBehavior() {
            // The bag needs this instance as owner to raise PropertyChanged for it.
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();
        }

        
        /// <summary>
        /// Default State for Multimedia/HDX MediaStream for Flash Player/Default behavior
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
        /// Default value for Multimedia/HDX MediaStream for Flash Player/Default behavior
        /// </summary>
        public FlashBehaviorOption Value {
            get {
                return _properties.Get<FlashBehaviorOption>("Value");
            }
            set {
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
        /// Holds no rules, so nothing is rejected at prepare time.
        /// </summary>
        public void Validate() {
        }
    }
}
