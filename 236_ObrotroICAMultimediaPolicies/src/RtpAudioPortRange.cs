namespace Obrotro.ICA.MultimediaPolicies {
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using Obrotro.GroupPolicy.Utilities.Transactions;

    /// <summary>
    /// The Policy definition for Multimedia/Windows Media Redirection/Multimedia Stream/RTP Audio port range
    /// </summary>
    public sealed class RtpAudioPortRange : INotifyPropertyChanged {

        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Create the policy and initialize it to it's default values.
        /// </summary>
        public RtpAudioPortRange() {
            _properties = new TransactionalPropertyBag(this);

            // Hooks validation into the commit's prepare step; an exception there blocks the save.
            _properties.Preparing += (s, e) => this.Validate();
        }

        
        /// <summary>
        /// Default State for Multimedia/Windows Media Redirection/Multimedia Stream/RTP Audio port range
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
        /// The string value for Multimedia/Windows Media Redirection/Multimedia Stream/RTP Audio port range
        /// </summary>
        public String Value {
            get {
                return _properties.Get<String>("Value");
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

        public void Validate() {
            // Only checked when Enabled. The string must be two runs of 1 to 5 digits joined by
            // one comma, with nothing else. For example, "16500,16509" passes, while
            // "16500-16509", "16500, 16509" and null fail.
            if (State == StateDefault.Enabled && (Value == null || !Regex.IsMatch(Value, @"^[0-9]{1,5},[0-9]{1,5}$"))) {
                throw new InvalidOperationException(Properties.Resources.RtpAudioPortRange_ValidationMessage);
            }
        }
    }
}
