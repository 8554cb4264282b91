namespace Obrotro.GroupPolicy.Schema
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// The ViewModel used for managing numeric SoC settings.
    /// </summary>
    public class SimpleNumericViewModel
    {
        private const string Property = "Value";
        private object _settingObject;
        private IDictionary<Type, IDictionary> _stringTables;

        /// <summary>
        /// Initializes a new instance of the SimpleNumericViewModel class.
        /// </summary>
        /// <param name="setting">The numeric setting object.</param>
        /// <param name="stringTables">Associates each setting with the user-facing label.</param>
        public SimpleNumericViewModel(object setting, IDictionary<Type, IDictionary> stringTables)
        {
            this._settingObject = setting;
            this._stringTables = stringTables;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the value of the numeric setting.
        /// </summary>
        public int Value
        {
            get
            {
                // The setting's "Value" must hold a boxed int; any other numeric type makes the
                // cast throw.
                return (int)TypeDescriptor.GetProperties(this._settingObject)[Property].GetValue(this._settingObject);
            }

            set
            {
                TypeDescriptor.GetProperties(this._settingObject)[Property].SetValue(this._settingObject, value);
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
                if (this._stringTables[this._settingObject.GetType()].Contains(Property))
                {
                    return this._stringTables[this._settingObject.GetType()][Property].ToString();
                }
                else
                {
                    // With no "Value" label, any units go into the default label, trimmed first.
                    if (!string.IsNullOrEmpty(this.Units))
                    {
                        return Resources.Strings.ValueLabelWithUnits(this.Units.Trim());
                    }
                    else
                    {
                        return Resources.Strings.ValueLabel;
                    }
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
        /// Gets the user-facing label for Units.
        /// </summary>
        public string Units
        {
            get
            {
                if (this._stringTables[this._settingObject.GetType()].Contains("Units"))
                {
                    return this._stringTables[this._settingObject.GetType()]["Units"].ToString();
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
                if (this.LabelForFormattedValue.Equals(string.Empty))
                {
                    // The units come after one space even when they are empty, leaving a trailing
                    // space; for example "30 minutes".
                    return this.Value.ToString(CultureInfo.CurrentCulture) + " " + this.Units;
                }
                else
                {
                    return this.LabelForFormattedValue + " " + this.Value.ToString(CultureInfo.CurrentCulture) + " " + this.Units;
                }
            }
        }

        /// <summary>
        /// Code invoked by the SimpleNumericEdit control.
        /// </summary>
        /// <param name="caretIndex">Index of the caret.</param>
        /// <param name="e">The text being added to the existing text box.</param>
        public static void PreviewTextInput(int caretIndex, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // A lone "-" is let through only at caret 0 so a negative number can be typed; on
                // its own it does not parse.
                if (e.Text == "-" && caretIndex == 0)
                {
                    return;
                }
                else if (IsTextValid(e.Text) == false)
                {
                    // Handled blocks the character, so each typed piece must parse as an Int32 by
                    // itself.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Test for a valid number.
        /// </summary>
        /// <param name="text">The new text value input by the user.</param>
        /// <returns>Returns true signaling the presence of valid numeric input.</returns>
        public static bool IsTextValid(string text)
        {
            bool returnValue = true;

            try
            {
                // Parsing uses the current culture; non-numeric text and values beyond the Int32
                // range count as invalid.
                Convert.ToInt32(text, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                returnValue = false;
            }
            catch (OverflowException)
            {
                returnValue = false;
            }

            return returnValue;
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
