namespace Obrotro.ICA.MultimediaPolicies {
    using System;
    using System.ComponentModel;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/HDX MediaStream for Flash Player/Server-side content fetching URL white list
    /// </summary>
    public sealed class FlashServerSideContentFetchingWhitelist : INotifyPropertyChanged {

        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public FlashServerSideContentFetchingWhitelist(TransactionalCollection<String> initialValues) {
            // The bag needs this instance as owner to raise PropertyChanged for it.
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();

            // The caller's collection is stored as given. With no setter on Values, the list is
            // only changed in place, never replaced.
            _properties.Set("Values", initialValues);
        }

        
        /// <summary>
        /// Default State for Multimedia/HDX MediaStream for Flash Player/Server-side content fetching URL white list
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
        /// The collection of values for Multimedia/HDX MediaStream for Flash Player/Server-side content fetching URL white list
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
        /// Holds no rules: any strings, including an empty list, are accepted at prepare time.
        /// </summary>
        public void Validate() {
        }
    }
}
