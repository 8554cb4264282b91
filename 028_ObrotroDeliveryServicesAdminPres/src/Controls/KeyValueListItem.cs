using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// A class representing an item in a KeyValueListControl, with a key, a value, and an 'IsSelectable' property.
    /// </summary>
    public class KeyValueListItem : INotifyPropertyChanged, IOrderedListItem
    {
        // These are the backing fields for the public properties
        private string itemKey;
        /// <summary>
        /// The parameterless constructor leaves key and value as empty strings and the item not
        /// selectable.
        /// </summary>
        private string itemValue;
        private bool isSelectable;

        /// <summary>
        /// This event is raised when a bound property has been updated.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public KeyValueListItem() : this(string.Empty, string.Empty, false)
        {
        }

        /// <summary>
        /// Constructor which takes a key and value.
        /// </summary>
        /// <param name="key">The key for this item</param>
        /// <param name="value">The value for this item</param>
        public KeyValueListItem(string key, string value) : this(key, value, false)
        {
            
        }

        /// <summary>
        /// Constructor which takes a key, value, and selectability.
        /// </summary>
        /// <param name="key">The key for this item</param>
        /// <param name="value">The value for this item</param>
        /// <param name="isSelectable">Whether this item is selectable or outlined as a 'category' header.</param>
        public KeyValueListItem(string key, string value, bool isSelectable) : this(key, value, isSelectable, null)
        {
        }

        /// <summary>
        /// Constructor which takes a key, value, selectability, and an 'insert relative to' Id, which indicates
        /// the id of another KeyValueListItem instance, relative to which this instance is to be inserted
        /// when being added to a KeyValueListControl instance.
        /// </summary>
        /// <param name="key">The key for this item</param>
        /// <param name="value">The value for this item</param>
        /// <param name="isSelectable">Whether this item is selectable or outlined as a 'category' header.</param>
        /// <param name="insertRelativeToId">The id of another KeyValueListItem instance which is already displaying
        /// in a KeyValueListControl instance, and relative to which this instance is to be added when added to a
        /// KeyValueListControl instance.</param>
        public KeyValueListItem(string key, string value, bool isSelectable, string insertRelativeToId) : this(key, value, isSelectable, insertRelativeToId, false)
        {
        }

        /// <summary>
        /// Constructor which takes a key, value, selectability, and an 'insert relative to' Id, wiht additional
        /// information indicating whether this item is to be inserted before or after the item with the specified
        /// Id.
        /// </summary>
        /// <param name="key">The key for this item</param>
        /// <param name="value">The value for this item</param>
        /// <param name="isSelectable">Whether this item is selectable or outlined as a 'category' header.</param>
        /// <param name="insertRelativeToId">The id of another KeyValueListItem instance which is already displaying
        /// in a KeyValueListControl instance, and relative to which this instance is to be added when added to a
        /// KeyValueListControl instance.</param>
        /// <param name="insertBefore">If  true, this item is to be inserted before the item with the id specified in insertRelativeToId;
        /// otherwise, it is to be inserted after it.</param>
        public KeyValueListItem(string key, string value, bool isSelectable, string insertRelativeToId, bool insertBefore)
        {
            // Every instance gets a fresh Id, even when two items share a key and value. That Id
            // is what another item's InsertRelativeToId refers to.
            this.Id = GenerateDefaultId();
            // The setters raise PropertyChanged here, but nothing can have subscribed yet, so no
            // event fires during construction.
            this.Key = key;
            this.Value = value;
            this.IsSelectable = isSelectable;
            // InsertRelativeToId and InsertBefore have private setters and are only assigned here,
            // so placement is fixed once the item is built. The shorter constructors pass null and
            // false, which the parameter docs describe as inserting after the referenced item.
            this.InsertRelativeToId = insertRelativeToId;
            this.InsertBefore = insertBefore;
        }

        /// <summary>
        /// Gets or sets the key for this item.
        /// </summary>
        public string Key
        {
            get
            {
                return this.itemKey;
            }
            set
            {
                // String != compares the text, so setting an equal key again raises no event. The
                // same holds for Value and IsSelectable.
                if (this.itemKey != value)
                {
                    this.itemKey = value;
                    this.RaisePropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value for this item.
        /// </summary>
        public string Value
        {
            get
            {
                return this.itemValue;
            }
            set
            {
                if (this.itemValue != value)
                {
                    this.itemValue = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item is selectable
        /// in a KeyValueListControl item.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                return this.isSelectable;
            }
            set
            {
                if (this.isSelectable != value)
                {
                    this.isSelectable = value;
                    this.RaisePropertyChanged("IsSelectable");
                }
            }
        }

        /// <summary>
        /// Returns a string representation of this instance.
        /// </summary>
        /// <returns>A string representation of this instance</returns>
        [Localizable(false)]
        public override string ToString()
        {
            // A null or empty InsertRelativeToId both print as "(null)", so the output cannot tell
            // them apart. A null Key or Value prints as empty text.
            return string.Format(
                "KeyValueListItem: [Key: {0}] [Value: {1}] [IsSelectable: {2}] [Id: {3}] [InsertRelativeToId: {4}] [InsertBefore: {5}]",
                this.Key, this.Value, this.IsSelectable, this.Id, string.IsNullOrEmpty(this.InsertRelativeToId) ? "(null)" : this.InsertRelativeToId, this.InsertBefore);
        }

        /// <summary>
        /// Raises the 'PropertyChanged' event.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed value</param>
        private void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            // With no subscribers, a property change updates the field and nothing else.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Implements IOrderedListItem.Id.
        /// </summary>
        public string Id
        {
            // The setter is private and only the constructor assigns it, so an item's Id never
            // changes.
            get;
            private set;
        }

        /// <summary>
        /// Implements IOrderedListItem.InsertRelativeToId.
        /// </summary>
        public string InsertRelativeToId
        {
            get;
            private set;
        }

        /// <summary>
        /// Implements IOrderedListItem.InsertBefore.
        /// </summary>
        public bool InsertBefore
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a new default Id.
        /// </summary>
        /// <returns>A new default Id</returns>
        private static string GenerateDefaultId()
        {
            // The default GUID string has 32 hex digits in groups of 8-4-4-4-12 joined by 4
            // hyphens, 36 characters in all.
            return Guid.NewGuid().ToString();
        }

    }
}
