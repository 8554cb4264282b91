namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    #region Using Directives
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Utils;
    #endregion Using Directives

    /// <summary>
    /// A dialog box which displays a list of items in a checked list
    /// </summary>
    public class CheckBoxListMessageBoxViewModel : DialogViewModelBase
    {
        #region Fields
        private IList<object> items = new List<object>();

        private bool selectAll = false;

        private readonly List<CheckBoxListItemViewModel> displayItems = new List<CheckBoxListItemViewModel>();

        private readonly List<string> columnHeaders = new List<string>();

        /// <summary>
        /// Set while DisplayItemPropertyChanged updates SelectAll, so the header checkbox follows
        /// the rows without rewriting every row.
        /// </summary>
        private bool dontUpdateOthersSelection;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CheckBoxListMessageBoxViewModel class.
        /// </summary>
        public CheckBoxListMessageBoxViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // OK stays disabled until at least one row is checked. DisplayItemPropertyChanged
            // keeps this rule afterwards.
            this.OkButtonEnabled = false;
        }

        #endregion Constructors

        #region Hooks

        /// <summary>
        /// A call back to the derived class when OK has been clicked.
        /// The user input has been validated and column validation is complete.
        /// Derived classes override this to apply the user input to the underlying data for their dialog.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            return;
        }

        #endregion Hooks

        #region Properties

        /// <summary>
        /// Gets or sets the subset data source which this view displays
        /// </summary>
        public IList<object> Items
        {
            get
            {
                return this.items;
            }
            set
            {
                // This is a reference comparison. Assigning the same list again does not rebuild
                // the rows, even if its contents changed. The list must not be null, since
                // SetDisplayItems reads Count.
                if (this.items != value)
                {
                    this.items = value;

                    this.SetDisplayItems();

                    // ColumnHeaders and DisplayItems are refilled in place, so the notifications
                    // are raised explicitly for bindings to read them again.
                    this.InvokePropertyChanged("ColumnHeaders");
                    this.InvokePropertyChanged("DisplayItems");
                    this.InvokePropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Gets the column headers of the table to be displayed
        /// </summary>
        public List<string> ColumnHeaders
        {
            get { return this.columnHeaders; }
        }

        /// <summary>
        /// Gets the list of items to be displayed in the list
        /// </summary>
        public List<CheckBoxListItemViewModel> DisplayItems
        {
            get { return this.displayItems; }
        }

        /// <summary>
        /// Gets or sets the dispatcher so that we can ensure things execute on the right thread.
        /// </summary>
        public System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Gets or sets the state of the select all checkbox
        /// </summary>
        public bool SelectAll
        {
            get
            {
                return this.selectAll;
            }

            set
            {
                if (this.selectAll != value)
                {
                    this.selectAll = value;
                    if (!this.dontUpdateOthersSelection)
                    {
                        foreach (CheckBoxListItemViewModel item in this.DisplayItems)
                        {
                            // Each row change can re-enter this setter through
                            // DisplayItemPropertyChanged with the guard set. SelectAll may flip
                            // while the loop runs and ends up matching the checked count.
                            item.IsChecked = value;
                        }
                    }

                    this.InvokePropertyChanged("SelectAll");
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets up the display table with the given items
        /// </summary>
        private void SetDisplayItems()
        {
            // remove existing event bindings
            foreach (CheckBoxListItemViewModel item in this.DisplayItems)
            {
                // Old rows are unhooked so they no longer update SelectAll or the OK button after
                // the list is replaced.
                item.PropertyChanged -= this.DisplayItemPropertyChanged;
            }

            this.columnHeaders.Clear();
            this.displayItems.Clear();

            if (this.items.Count == 0)
            {
                return;
            }

            // Columns come from the first item only. Every item must expose these properties,
            // because each one is read from every object.
            List<DisplayProperty> displayProperties = DisplayNameAttributeHelper.GetDisplayProperties(this.items[0]);
            this.columnHeaders.AddRange(displayProperties.Select(dp => dp.DisplayName));

            // Null property values show as an empty cell.
            string nullString = string.Empty;

            foreach (object o in this.items)
            {
                List<string> values = new List<string>();

                foreach (DisplayProperty p in displayProperties)
                {
                    object value = p.PropertyInfo.GetValue(o, null);
                    // Cell order follows displayProperties, so each cell lines up with its header.
                    values.Add(value == null ? nullString : value.ToString());
                }

                var itemViewModel = new CheckBoxListItemViewModel(values);
                itemViewModel.PropertyChanged += this.DisplayItemPropertyChanged;

                this.displayItems.Add(itemViewModel);
            }
        }

        /// <summary>
        /// Called when a display item has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Property changed arguments.</param>
        private void DisplayItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any row recounts all rows.
            var checkedCount = this.DisplayItems.Where(item => item.IsChecked).Count();

            // update the select all item
            this.dontUpdateOthersSelection = true;

            this.SelectAll = (checkedCount == this.DisplayItems.Count);

            this.dontUpdateOthersSelection = false;

            // OK is enabled exactly when at least one row is checked.
            if (checkedCount > 0)
            {
                this.OkButtonEnabled = true;
            }
            else
            {
                this.OkButtonEnabled = false;
            }
        }

        #endregion Methods
    }
}
