namespace Obrotro.ICA.MultimediaPolicies {
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/Microphone Redirection
    /// </summary>
    public sealed class MicrophoneRedirection : INotifyPropertyChanged {

        /// <summary>
        /// Stores the single State value in the transactional bag, so it is committed or rolled
        /// back with other edits.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public MicrophoneRedirection() {
            // The bag needs this instance as owner to raise PropertyChanged for it.
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();
        }

        
        /// <summary>
        /// State for Multimedia/Microphone Redirection
        /// </summary>
        public StateAllowed State {
            get {
                return _properties.Get<StateAllowed>("State");
            }
            set {
                _properties.Set("State", value);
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
