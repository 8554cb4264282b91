using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.XenAppPolicy.PCM
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class WorkloadName : INotifyPropertyChanged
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
        public WorkloadName()
        {
            // State and Value are held in this bag so that a cancelled transaction rolls both back
            // to their earlier values.
            _properties = new TransactionalPropertyBag(this);

            // Validate runs as the bag prepares a transaction, so a bad enabled value is rejected
            // before it is committed.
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
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        /// <summary>
        /// Indicates the value of the Workload name. This value cannot be null. This value will need to be serialized into the registry ("KEY_WORKLOAD_NAME"). 
        /// Remember : ALWAYS USE value to name the auto property for managing the value
        /// the needed Type (string , int etc.), and the location the value will be saved in the database  to the constructor of  <see cref="PolicySetting" />. in the ObrotroPolicyDefinitions.cs file
        /// </summary>
        public string Value
        {
            // The "Value" key has to match the setter's key exactly.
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
                // Subscribers are attached through the bag, which raises the event with this
                // object as sender.
                _properties.AddPropertyChangedHandler(this, value);
            }
            remove
            {
                _properties.RemovePropertyChangedHandler(this, value);
            }
        }

        public void Validate()
        {
            // A setting that is NotConfigured or UseDefault skips validation, so its Value may be
            // null or blank.
            if (State == StateDefault.Enabled)
            {
                // Same blank and length rules as for a farm name, but no characters are forbidden
                // here, so "a/b" passes.
                if (string.IsNullOrEmpty(Value) || string.IsNullOrEmpty(Value.Trim()) ||
                    Value.Length > 80)
                {
                    // The exception raised during Preparing is what blocks the transaction from
                    // going through.
                    throw new InvalidOperationException(Properties.Resources.WorkloadNameInvalid_ValidationMessage);
                }
            }
        }
    }
}
