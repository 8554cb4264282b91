namespace Obrotro.ICA.MultimediaPolicies {
    using System;
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/HDX MediaStream for Flash Player/URL compatibility list
    /// </summary>
    public sealed class FlashUrlCompatibilityList : INotifyPropertyChanged {

        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public FlashUrlCompatibilityList(TransactionalCollection<String> initialValues) {
            // The bag needs this instance as owner to raise PropertyChanged for it.
            _properties = new TransactionalPropertyBag(this);

            // Subscribed before Values is set, so any later prepare sees the list this instance
            // was built with.
            _properties.Preparing += (s, e) => this.Validate();

            // The caller's collection is stored as given. Values has no setter, so the list is
            // only edited in place, never replaced.
            _properties.Set("Values", initialValues);
        }

        
        /// <summary>
        /// Default State for Multimedia/HDX MediaStream for Flash Player/URL compatibility list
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
        /// The collection of values for Multimedia/HDX MediaStream for Flash Player/URL compatibility list
        /// </summary>
        public TransactionalCollection<String> Values {
            get {
                return _properties.Get<TransactionalCollection<String>>("Values");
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
        /// Runs at prepare time for every state, unlike the colour list, which only checks when
        /// Enabled.
        /// </summary>
        public void Validate() {
            OnValidate();
        }

        private void OnValidate() {
            // Builds an entry for each stored string and discards it; only whether construction
            // completes matters. An empty list runs no iterations and passes.
            for (int i = 0; i < Values.Count; i++) {
                var property = new HDXFlashUrlCompatibilityEntry(Values[i]);
            }
        }
    }
}
