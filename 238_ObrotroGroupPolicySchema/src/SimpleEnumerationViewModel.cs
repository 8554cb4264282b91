namespace Obrotro.GroupPolicy.Schema
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// The ViewModel used for managing enumeration values in a SoC setting. The provider
    /// of the SoC setting is responsible for supplying a list of string mappings for each
    /// enumeration value.
    /// </summary>
    public class SimpleEnumerationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The setting object is read and written through a property named "Value", found by
        /// TypeDescriptor at runtime, so the setting type must expose it under that exact name.
        /// </summary>
        private const string Property = "Value";
        private object _settingObject;
        private IDictionary<Type, IDictionary> _stringTables;

        /// <summary>
        /// Initializes a new instance of the SimpleEnumerationViewModel class.
        /// </summary>
        /// <param name="setting">The enumeration setting object.</param>
        /// <param name="stringTables">Associates each enumeration member with a string label.</param>
        public SimpleEnumerationViewModel(object setting, IDictionary<Type, IDictionary> stringTables)
        {
            this._settingObject = setting;
            this._stringTables = stringTables;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the enumeration value member
        /// </summary>
        public Enum Value
        {
            get
            {
                // The cast assumes the property holds an Enum; any other type throws
                // InvalidCastException.
                return (Enum)TypeDescriptor.GetProperties(this._settingObject)[Property].GetValue(this._settingObject);
            }

            set
            {
                TypeDescriptor.GetProperties(this._settingObject)[Property].SetValue(this._settingObject, value);
                // Raised only for "Value", so bindings to FormattedValue are not told when it
                // changes.
                this.OnPropertyChanged(Property);
            }
        }

        /// <summary>
        /// Gets the user-facing string for the setting.
        /// </summary>
        public string Label
        {
            get
            {
                // Throws KeyNotFoundException if the setting's type has no string table; a table
                // without a "Value" entry falls back to the generic label.
                if (this._stringTables[this._settingObject.GetType()].Contains(Property))
                {
                    return this._stringTables[this._settingObject.GetType()][Property].ToString();
                }
                else
                {
                    return Resources.Strings.ValueLabel;
                }
            }
        }

        /// <summary>
        /// Gets the user-facing label for FormattedValue.
        /// </summary>
        public string LabelForFormattedValue
        {
            get
            {
                if (this._stringTables[this._settingObject.GetType()].Contains(Property))
                {
                    return this._stringTables[this._settingObject.GetType()][Property].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the user-facing string for the current value of the setting.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                // An empty label gives just the member's string, for example "Enabled"; otherwise
                // the label and the member's string are joined with one space.
                if (this.LabelForFormattedValue.Equals(string.Empty))
                {
                    // Each member of the enum type must appear in its string table, or the lookup
                    // gives null and ToString throws.
                    return this._stringTables[this.Value.GetType()][this.Value].ToString();
                }
                else
                {
                    return this.LabelForFormattedValue + " " + this._stringTables[this.Value.GetType()][this.Value].ToString();
                }
            }
        }

        /// <summary>
        /// Gets the list of localized names of the Enum.
        /// </summary>
        public IDictionary LocalizedNames
        {
            get
            {
                // The table is keyed by the runtime enum type of the current value, so a null
                // Value throws here.
                return this._stringTables[this.Value.GetType()];
            }
        }

        /// <summary>
        /// Called whenever a new value is assigned to a public property.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        protected virtual void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
