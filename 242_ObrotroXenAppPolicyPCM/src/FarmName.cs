using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.GroupPolicy.Utilities.Serialization;

namespace Obrotro.XenAppPolicy.PCM
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class FarmName : INotifyPropertyChanged
    {
        /// <summary>
        /// Manages the communications between this object and the UI elements that are bound to it.
        /// </summary>
        /// <remarks>Because UI elements in XenApp can apply transactions and cancel them, we must create
        /// a new transactional bag to hold and manage the properties for us. This way, if the transaction is
        /// cancelled, the configuration of the object will be restored to what it was before the transaction
        /// was applied.</remarks>
        private TransactionalPropertyBag _properties;


        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public FarmName()
        {
            // Both State and Value live in this bag rather than in fields, so cancelling a
            // transaction restores them together.
            _properties = new TransactionalPropertyBag(this);

            // Validation is hooked to Preparing so that each transaction is checked before it is
            // committed, not on every single property set.
            _properties.Preparing += (s, e) => Validate();
        }


        /// <summary>
        /// Indicates whether the value is enabled or disabled (In this example we will name it "State")
        //  ALWAYS use the StateDefault , State and UseDefault type for this setting
        /// </summary>
        /// <remarks>
        /// StateDefault enumeration provides us with three states for this property; <see cref="StateDefault.Enabled"/>, <see cref=" StateDefault.UseDefault"/> and <see cref="StateDefault.NotConfigured"/>.
        /// 
        /// Remember that the default value must always be <see cref="StateDefault.NotConfigured"/>.
        /// </remarks>
        public StateDefault State
        {
            // The key strings here must stay the same as the ones used in the setter, or reads and
            // writes go to different entries.
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        /// <summary>
        /// Indicates the value of the Farm name. This value cannot be null. This value will need to be serialized into the registry ("KEY_FARM_NAME"). 
        /// Remember : ALWAYS USE value to name the auto property for managing the value
        /// the needed Type (string , int etc.), and the location the value will be saved in the database  to the constructor of  <see cref="PolicySetting" />. in the ObrotroPolicyDefinitions.cs file
        /// </summary>
        public string Value
        {
            get { return _properties.Get<string>("Value"); }
            set { _properties.Set<string>("Value", value); }
        }

        /// <summary>
        /// SL extensions
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Handlers are registered with the bag, which raises PropertyChanged for this
                // object as the sender.
                _properties.AddPropertyChangedHandler(this, value);
            }
            remove
            {
                _properties.RemovePropertyChangedHandler(this, value);
            }
        }

        public void Validate()
        {
            // Only an enabled setting is checked; NotConfigured and UseDefault accept any Value,
            // including null.
            if (State == StateDefault.Enabled)
            {
                // Blank covers null, empty and whitespace-only text; Trim is only reached once
                // Value is known non-null, so the order of these checks matters. For example "   "
                // fails, and so does an 81-character name.
                if (string.IsNullOrEmpty(Value) || string.IsNullOrEmpty(Value.Trim()) ||
                    Value.Length > 80 || Value.Contains("\\") || Value.Contains("/") ||
                    Value.Contains("<") || Value.Contains(">") || Value.Contains("'") ||
                    Value.Contains("\"") || Value.Contains("`") || Value.Contains("|") ||
                    Value.Contains("="))
                {
                    // Throwing from Validate, which runs when the bag prepares, is what lets an
                    // invalid enabled name stop the pending change from being applied.
                    throw new InvalidOperationException(Properties.Resources.FarmNameInvalid_ValidationMessage);
                }
            }
        }
    }
}
