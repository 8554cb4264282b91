namespace Obrotro.GroupPolicy.Schema
{
    using System.ComponentModel;

    /// <summary>
    /// The class StringItem.
    /// </summary>
    public class StringItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Only this flag raises PropertyChanged; changes to Item and Index are not announced to
        /// bindings.
        /// </summary>
        private bool _isItemBeingEdited;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the item value.
        /// </summary>
        public string Item
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is in edit mode.
        /// </summary>
        public bool IsItemBeingEdited
        {
            get 
            { 
                return this._isItemBeingEdited; 
            }

            set 
            { 
                this._isItemBeingEdited = value;
                this.OnPropertyChanged("IsItemBeingEdited");
            }
        }

        /// <summary>
        /// Gets or sets the item index in the string item list.
        /// </summary>
        public int Index
        {
            // Position in Values when the list was built; used to write back, remove and move
            // entries.
            get;
            set;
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
