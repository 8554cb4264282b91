namespace Obrotro.ICA.MultimediaPolicies {
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/Audio Quality
    /// </summary>
    public sealed class AudioQuality : INotifyPropertyChanged {

        /// <summary>
        /// Holds every value of this policy, so edits can be committed or rolled back together and
        /// change notifications come from one place.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public AudioQuality() {
            // The bag is created with this instance as owner, so it can report changes on behalf
            // of this policy.
            _properties = new TransactionalPropertyBag(this);

            // Runs Validate whenever the bag prepares to commit, so a failing check stops the
            // values being saved.
            _properties.Preparing += (s, e) => this.Validate();
        }

        
        /// <summary>
        /// Default State for Multimedia/Audio Quality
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
        /// Quality for Multimedia/Audio Quality
        /// </summary>
        public AudioQualityOption Value {
            get {
                return _properties.Get<AudioQualityOption>("Value");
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
        /// Holds no rules, so preparing always succeeds; the Preparing hook still calls it.
        /// </summary>
        public void Validate() {
        }
    }
}
