using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.XenAppPolicy.VirtualIP.Properties;

namespace Obrotro.XenAppPolicy.VirtualIP
{
    /// <summary>
    /// Represents an object that contains the settings for the Enable enhanced compatibility with multi-adapter servers policy.
    /// </summary>
    /// <remarks>
    /// Objects of this class are used in IComponentData and IComponent objects to interact with this Obrotro policy's settings.
    /// </remarks>
    public sealed class EnhancedCompatibility: INotifyPropertyChanged
    {
        /// <summary>
        /// Property values live in this bag rather than in fields, so every change goes through the
        /// bag's transaction tracking.
        /// </summary>
        private TransactionalPropertyBag _properties;
        /// <summary>
        /// Creates an instance of_EnhancedCompatibility.
        /// </summary>
        public EnhancedCompatibility()
        {
            // The bag must exist before the Preparing handler below is attached and before any
            // property is read or set.
            _properties = new TransactionalPropertyBag(this);

            // Validate is hooked to the bag's Preparing step, so it runs before pending changes
            // are saved. An exception thrown from Validate is how a bad value stops the save, so
            // checks added there take effect without further wiring.
            _properties.Preparing += delegate { this.Validate();  };
        }

        /// <summary>
        /// Gets or sets the state of the policy setting.
        /// </summary>
        public State State
        {
            // The key "State" must match the setter's key exactly, or the getter and setter would
            // use separate entries.
            get { return _properties.Get<State>("State"); }
            set { _properties.Set("State", value); }
        }

        /// <summary>
        /// Raised before the value of a property is changed. A handler for this event can
        /// cancel the change by throwing an exception.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The bag is passed this object, so handlers can be tied to this settings object
            // rather than to the bag.
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Validates the current values of the properties on this object.
        /// </summary>
        /// <exception cref="Obrotro.GroupPolicy.Utilities.DataValidationException">A validation error occurred.</exception>
        public void Validate()
        {
            // No validation needed.
        }
    }

    /// <summary>
    /// Represents an object that contains the settings for the Programs that use enhanced compatibility with multi-adapter servers policy.
    /// </summary>
    /// <remarks>
    /// Objects of this class are used in IComponentData and IComponent objects to interact with this Obrotro policy's settings.
    /// </remarks>
    public sealed class EnhancedCompatibilityPrograms: INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;
        /// <summary>
        /// Creates an instance of_EnhancedCompatibilityPrograms.
        /// </summary>
        /// <param name="initialValues">Initial values for the collection of elements in this settings object. If null, then the object's list is initialized without any elements.</param>
        public EnhancedCompatibilityPrograms(TransactionalCollection<string> initialValues)
        {
            _properties = new TransactionalPropertyBag(this);

            // This is the same prepare-time hook as in the single-switch classes. Validate is
            // empty here, so every program list is accepted as it stands.
            _properties.Preparing += delegate { this.Validate();  };

            // Values has no setter, so this is the only place the collection entry is stored.
            // Callers change its contents through the collection itself, not by replacing it.
            _properties.Set("Values", initialValues ?? new TransactionalCollection<string>());
        }

        /// <summary>
        /// Gets or sets the state of the policy setting.
        /// </summary>
        public StateDefault State
        {
            // The program-list settings use StateDefault, which offers UseDefault in place of
            // Disabled. Code that switches on this value must handle UseDefault and cannot expect
            // Disabled.
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        /// <summary>
        /// Gets the collection of elements of this policy setting.
        /// </summary>
        public TransactionalCollection<string> Values
        {
            // The key "Values" must match the one written in the constructor.
            get { return _properties.Get<TransactionalCollection<string>>("Values"); }
        }

        /// <summary>
        /// Raised before the value of a property is changed. A handler for this event can
        /// cancel the change by throwing an exception.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handler registration is delegated to the bag, so notifications follow the bag's
            // change tracking.
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Validates the current values of the properties on this object.
        /// </summary>
        /// <exception cref="Obrotro.GroupPolicy.Utilities.DataValidationException">A validation error occurred.</exception>
        public void Validate()
        {
        }
    }

    /// <summary>
    /// Represents an object that contains the settings for the Virtual loopback support policy.
    /// </summary>
    /// <remarks>
    /// Objects of this class are used in IComponentData and IComponent objects to interact with this Obrotro policy's settings.
    /// </remarks>
    public sealed class VirtualLoopbackSupport: INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;
        /// <summary>
        /// Creates an instance of_VirtualLoopbackSupport.
        /// </summary>
        public VirtualLoopbackSupport()
        {
            // The bag is created before the Preparing subscription, as in the other settings
            // classes.
            _properties = new TransactionalPropertyBag(this);

            // An exception from Validate during Preparing stops the save. Validate currently has
            // nothing to check.
            _properties.Preparing += delegate { this.Validate();  };
        }

        /// <summary>
        /// Gets or sets the state of the policy setting.
        /// </summary>
        public State State
        {
            // This uses the two-way switch enum State (NotConfigured, Enabled, Disabled), not
            // StateDefault.
            get { return _properties.Get<State>("State"); }
            set { _properties.Set("State", value); }
        }

        /// <summary>
        /// Raised before the value of a property is changed. A handler for this event can
        /// cancel the change by throwing an exception.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Validates the current values of the properties on this object.
        /// </summary>
        /// <exception cref="Obrotro.GroupPolicy.Utilities.DataValidationException">A validation error occurred.</exception>
        public void Validate()
        {
            // No validation needed.
        }
    }

    /// <summary>
    /// Represents an object that contains the settings for the Programs that use virtual loopback support policy.
    /// </summary>
    /// <remarks>
    /// Objects of this class are used in IComponentData and IComponent objects to interact with this Obrotro policy's settings.
    /// </remarks>
    public sealed class VirtualLoopbackPrograms: INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;
        /// <summary>
        /// Creates an instance of_VirtualLoopbackPrograms.
        /// </summary>
        /// <param name="initialValues">Initial values for the collection of elements in this settings object. If null, then the object's list is initialized without any elements.</param>
        public VirtualLoopbackPrograms(TransactionalCollection<string> initialValues)
        {
            _properties = new TransactionalPropertyBag(this);

            _properties.Preparing += delegate { this.Validate();  };

            // This is the only write of "Values", because the collection is exposed read-only.
            _properties.Set("Values", initialValues ?? new TransactionalCollection<string>());
        }

        /// <summary>
        /// Gets or sets the state of the policy setting.
        /// </summary>
        public StateDefault State
        {
            // UseDefault is a valid value here, and Disabled is not one of the choices.
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        /// <summary>
        /// Gets the collection of elements of this policy setting.
        /// </summary>
        public TransactionalCollection<string> Values
        {
            // The key must match the constructor's "Values" entry.
            get { return _properties.Get<TransactionalCollection<string>>("Values"); }
        }

        /// <summary>
        /// Raised before the value of a property is changed. A handler for this event can
        /// cancel the change by throwing an exception.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Validates the current values of the properties on this object.
        /// </summary>
        /// <exception cref="Obrotro.GroupPolicy.Utilities.DataValidationException">A validation error occurred.</exception>
        public void Validate()
        {
        }
    }

    /// <summary>
    /// Represents an object that contains the settings for the Filter adapter addresses policy.
    /// </summary>
    /// <remarks>
    /// Objects of this class are used in IComponentData and IComponent objects to interact with this Obrotro policy's settings.
    /// </remarks>
    public sealed class FilterAdapterAddresses: INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;
        /// <summary>
        /// Creates an instance of_FilterAdapterAddresses.
        /// </summary>
        public FilterAdapterAddresses()
        {
            // The bag must exist before the handler below is attached.
            _properties = new TransactionalPropertyBag(this);

            // Validate runs during the prepare step, and throwing there stops the save.
            _properties.Preparing += delegate { this.Validate();  };
        }

        /// <summary>
        /// Gets or sets the state of the policy setting.
        /// </summary>
        public State State
        {
            // The "State" key is shared by the getter and setter and must stay identical in both.
            get { return _properties.Get<State>("State"); }
            set { _properties.Set("State", value); }
        }

        /// <summary>
        /// Raised before the value of a property is changed. A handler for this event can
        /// cancel the change by throwing an exception.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Validates the current values of the properties on this object.
        /// </summary>
        /// <exception cref="Obrotro.GroupPolicy.Utilities.DataValidationException">A validation error occurred.</exception>
        public void Validate()
        {
            // No validation needed.
        }
    }

    /// <summary>
    /// Represents an object that contains the settings for the Programs that use filter adapter addresses policy.
    /// </summary>
    /// <remarks>
    /// Objects of this class are used in IComponentData and IComponent objects to interact with this Obrotro policy's settings.
    /// </remarks>
    public sealed class FilterAdapterAddressesPrograms: INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;
        /// <summary>
        /// Creates an instance of_FilterAdapterAddressesPrograms.
        /// </summary>
        /// <param name="initialValues">Initial values for the collection of elements in this settings object. If null, then the object's list is initialized without any elements.</param>
        public FilterAdapterAddressesPrograms(TransactionalCollection<string> initialValues)
        {
            // The bag is created first, because the constructor immediately stores into it.
            _properties = new TransactionalPropertyBag(this);

            // This is the prepare-time validation hook, and this list has no rules yet.
            _properties.Preparing += delegate { this.Validate();  };

            // The collection entry is stored once here, and later edits go through the returned
            // collection.
            _properties.Set("Values", initialValues ?? new TransactionalCollection<string>());
        }

        /// <summary>
        /// Gets or sets the state of the policy setting.
        /// </summary>
        public StateDefault State
        {
            // StateDefault values are NotConfigured = 0, Enabled, and UseDefault, in that order.
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        /// <summary>
        /// Gets the collection of elements of this policy setting.
        /// </summary>
        public TransactionalCollection<string> Values
        {
            // This reads the entry stored in the constructor under "Values".
            get { return _properties.Get<TransactionalCollection<string>>("Values"); }
        }

        /// <summary>
        /// Raised before the value of a property is changed. A handler for this event can
        /// cancel the change by throwing an exception.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Validates the current values of the properties on this object.
        /// </summary>
        /// <exception cref="Obrotro.GroupPolicy.Utilities.DataValidationException">A validation error occurred.</exception>
        public void Validate()
        {
        }
    }
}
