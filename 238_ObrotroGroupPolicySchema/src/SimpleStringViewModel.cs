using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.GroupPolicy.Schema.Resources;
using Strings = Obrotro.GroupPolicy.Schema.Resources.Strings;

namespace Obrotro.GroupPolicy.Schema
{
    /// <summary>
    /// ViewModel for SimpleStringView.
    /// </summary>
    public class SimpleStringViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Registry value name.
        /// </summary>
        private const string Property = "Value";

        /// <summary>
        /// Setting defined in this SettingViewModel.
        /// </summary>
        private object _settingObject;

        /// <summary>
        /// String Tables.
        /// </summary>
        private IDictionary<System.Type, IDictionary> _stringTables;

        /// <summary>
        /// Gets or sets Setting value.
        /// </summary>
        public string Value
        {
            get
            {
                // Value is read by name through TypeDescriptor, so the setting object must expose
                // a string property called "Value". If it does not, the indexer returns null and
                // this line throws.
                var properties = TypeDescriptor.GetProperties(_settingObject);
                return (string)properties[Property].GetValue(_settingObject);
            }

            set
            {
                var properties = TypeDescriptor.GetProperties(_settingObject);
                // The setter raises a change event only for "Value". Bindings to FormattedValue
                // are not told that the value changed.
                properties[Property].SetValue(_settingObject, value);
                OnPropertyChanged(Property);
            }
        }

        /// <summary>
        /// Gets label for this simple setting.
        /// </summary>
        public string Label
        {
            get
            {
                // The setting object's runtime type must be a key in the string tables, or a
                // KeyNotFoundException is thrown. If the table has no "Value" entry, the default
                // caption is used.
                if (_stringTables[_settingObject.GetType()].Contains(Property))
                {
                    return _stringTables[_settingObject.GetType()][Property].ToString();
                }

                return Strings.ValueLabel;
            }
        }

        /// <summary>
        /// Gets label for formatted value. Eg. "Registry Path", if the formatted value is
        /// "Registry Path is [Registry Path Value]"
        /// </summary>
        public string LabelForFormattedValue
        {
            get
            {
                // This looks up the same table entry as Label, but falls back to an empty string
                // instead of the default caption.
                if (_stringTables[_settingObject.GetType()].Contains(Property))
                {
                    return _stringTables[_settingObject.GetType()][Property].ToString();
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets formatted Value. Eg. "Registry Path is [Registry Path Value]".
        /// </summary>
        public string FormattedValue
        {
            get
            {
                // With no caption, FormattedValue is the bare value. Otherwise the caption and the
                // value are joined by one space, for example "Path" and "C:\x" give "Path C:\x".
                if (LabelForFormattedValue.Equals(string.Empty))
                {
                    return this.Value;
                }

                return LabelForFormattedValue + " " + this.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleStringViewModel"/> class.
        /// </summary>
        /// <param name="setting">Setting.</param>
        /// <param name="stringTables">String tables.</param>
        public SimpleStringViewModel(object setting,
            IDictionary<System.Type, IDictionary> stringTables)
        {
            _settingObject = setting;
            _stringTables = stringTables;
        }

        /// <summary>
        /// The event raised when a property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="name">Name of the changed property.</param>
        protected virtual void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
