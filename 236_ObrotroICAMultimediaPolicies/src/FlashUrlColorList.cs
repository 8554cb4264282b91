namespace Obrotro.ICA.MultimediaPolicies {
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Linq;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/HDX MediaStream for Flash Player/URL colour list
    /// </summary>
    public sealed class FlashUrlColorList : INotifyPropertyChanged {

        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public FlashUrlColorList(TransactionalCollection<String> initialValues) {
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();

            // The caller's collection is stored as given, and Values has no setter, so entries are
            // only edited in place.
            _properties.Set("Values", initialValues);
        }

        
        /// <summary>
        /// Default State for Multimedia/HDX MediaStream for Flash Player/URL colour list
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
        /// The collection of values for Multimedia/HDX MediaStream for Flash Player/URL colour list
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

        public void Validate() {
	    // Entries are checked only when State is Enabled; in other states, malformed entries are
	    // saved as they are.
	    if (State == StateDefault.Enabled)
 	    {
            // Each entry must contain a token with no spaces, then whitespace, then six characters
            // from the class. For example, "site1 ff00aa" matches. Any is false for an empty list,
            // so no entries pass.
            if (Values.Any(s => !Regex.IsMatch(s, @"([^\s]+)\s+[(0-9)|(a-f)|(A-F)]{6}\b"))) {
                throw new InvalidOperationException(Properties.Resources.HDXFlashUrlColorList_ValidationMessage); 
	        }
        }
		}
    }
}
