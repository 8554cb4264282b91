/*
 * Holds one row of a check-box list dialog: a checked flag that raises PropertyChanged only on a
 * real change, plus display strings copied in at construction. Callers can read the whole list,
 * its last entry, or a debug string.
 */
using System.Collections.Generic;
using System.ComponentModel;


namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    public class CheckBoxListItemViewModel : INotifyPropertyChanged
    {
        private bool isChecked;
        private readonly List<string> displayPropertyValues = new List<string>();

        internal CheckBoxListItemViewModel(IEnumerable<string> displayPropertyValues)
        {
            // An empty sequence is accepted here, but it makes LastPropertyValue and ToString
            // throw on their index.
            this.displayPropertyValues.AddRange(displayPropertyValues);
        }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set 
            {
                // Setting the same value twice raises just one event.
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    InvokePropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, so callers' edits change this row without any
        /// notification.
        /// </summary>
        public List<string> DisplayPropertyValues
        {
            get { return this.displayPropertyValues; }
        }

        public string LastPropertyValue
        {
            get { return this.displayPropertyValues[this.displayPropertyValues.Count - 1]; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void InvokePropertyChanged([Localizable(false)]string propertyName)
        {
            // The local copy keeps a handler detached after the null check from being invoked as
            // null.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        [Localizable(false)]
        public override string ToString()
        {
            // With values "A","B" and checked, this gives "A (IsChecked=True)".
            return string.Format("{0} (IsChecked={1})", 
                DisplayPropertyValues[0], this.IsChecked);
        }
    }
}
