namespace Obrotro.Console.CommonControls.ListControls
{
    using System;
    using System.Collections;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// This interface defines all of the properties and methods required to make
    /// all of the Obrotro list controls derive from a common base control.
    /// </summary>
    public interface IObrotroListControl
    {
        /// <summary>
        /// Gets or sets the check boxes checked.
        /// </summary>
        /// <value>The check boxes checked.</value>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2227:CollectionPropertiesShouldBeReadOnly",
            Justification = "Need to be settable via XAML")]
        IList CheckedItems
        {
            // A list read before a set may no longer be the current one, so read it again rather
            // than caching it.
            get;
            // Kept settable despite CA2227 so XAML can assign the list. A set may replace the
            // whole instance rather than change its contents.
            set;
        }

        /// <summary>
        /// Gets or sets the state of the header checked.
        /// </summary>
        /// <value>The state of the header checked.</value>
        Nullable<bool> IsHeaderChecked { get; set; }

        /// <summary>
        /// Gets the collection of items contained in the <see cref="T:ItemsControl" />.
        /// </summary>
        /// <returns>
        /// The <see cref="T:ItemCollection" /> that is the collection of items. The default is an empty collection.
        /// </returns>
        ItemCollection Items { get; }

        /// <summary>
        /// Gets the selected items.
        /// </summary>
        /// <value>The selected items.</value>
        IList SelectedItems { get; }
    }
}
