namespace Obrotro.GroupPolicy.Schema
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// The ViewModel used for managing multiline string values in a SoC setting.
    /// </summary>
    public class SimpleMultilineStringViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The lines live in a collection property named "Values" on the setting object, found by
        /// TypeDescriptor.
        /// </summary>
        private const string _Property = "Values";
        private object _settingObject;
        private string _text = string.Empty;
        private IDictionary<Type, IDictionary> _stringTables;

        /// <summary>
        /// Initializes a new instance of the SimpleMultilineStringViewModel class.
        /// </summary>
        /// <param name="setting">The SoC multistring setting object.</param>
        /// <param name="stringTables">Associates each element of the multistring with a user-facing label.</param>
        public SimpleMultilineStringViewModel(object setting, IDictionary<Type, IDictionary> stringTables)
        {
            this._settingObject = setting;
            this._stringTables = stringTables;
            // The text is built once at construction; later changes made straight to Values are
            // not reflected in Text.
            this.UpdateText();
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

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

        /// <summary>
        /// Builds the multi-line block of text from the lines in the Values collection.
        /// </summary>
        private void UpdateText()
        {
            // Example: the values "a" and "b" become "a", a newline, then "b".
            this._text = string.Join(Environment.NewLine, this.Values.ToArray());
        }

        /// <summary>
        /// Given a multi-line block of text, update the Values collection to reflect the new lines of text.
        /// </summary>
        private void UpdateValues()
        {
            char[] delimiters = new char[] { '\r', '\n' };
            // Both CR and LF split lines and empty entries are dropped, so blank lines never reach
            // Values; "a\r\n\r\nb" yields two values.
            string[] lines = this.Text.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            // The collection is cleared and refilled on every keystroke, because the TextBox
            // binding updates on each property change.
            this.Values.Clear();
            foreach (string line in lines)
            {
                this.Values.Add(line);
            }
        }

        /// <summary>
        /// Gets or sets the string containing the line-separated values of the multistring element.
        /// </summary>
        public string Text
        {
            get
            {
                return this._text;
            }

            set
            {
                // The raw text is kept as typed, so blank lines stay visible even though Values
                // drops them.
                this._text = value;
                this.UpdateValues();
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Gets the user-facing string for the setting.
        /// </summary>
        public string Label
        {
            get
            {
                // The label key here is "Value", not the "Values" property name.
                if (this._stringTables[this._settingObject.GetType()].Contains("Value"))
                {
                    return this._stringTables[this._settingObject.GetType()]["Value"].ToString();
                }
                else
                {
                    return Resources.Strings.MultistringLabel;
                }
            }
        }

        /// <summary>
        /// Gets the TransactionalCollection of multi-strings. 
        /// </summary>
        private Utilities.Transactions.TransactionalCollection<string> Values
        {
            get
            {
                return (Utilities.Transactions.TransactionalCollection<string>)TypeDescriptor.GetProperties(this._settingObject)[_Property].GetValue(this._settingObject);
            }
        }
    }
}
