namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    #region Using Directives

    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using Obrotro.Console.CommonControls;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    #endregion Using Directives

    /// <summary>
    /// A dialog box which displays a list of key:value pairs, for example error details.
    /// </summary>
    public class ExpandableMessageBoxViewModel : DialogViewModelBase
    {
        #region Fields

        /// <summary>
        /// Replaced only through Content, which rebuilds every display list.
        /// </summary>
        private ExpandableMessageBoxContentViewModelBase content;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ExpandableMessageBoxViewModel class.
        /// </summary>
        public ExpandableMessageBoxViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.HasFixedContent = false;
            this.HasExpandableContent = false;

            // Created once. SetDisplayContent clears and refills these same instances, so bindings
            // keep the same objects.
            this.FixedContent = new KeyValueListViewModel();
            this.ExpandableContent = new KeyValueListViewModel();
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
            // There is nothing to save. OK only closes the box after the background worker
            // completes.
            return;
        }
        #endregion Hooks

        #region Properties

        /// <summary>
        /// Gets or sets the content whose properties are displayed in the dialog.
        /// </summary>
        public ExpandableMessageBoxContentViewModelBase Content
        {
            get
            {
                return this.content;
            }

            set
            {
                // This is a reference comparison. Setting the same instance again does not
                // rebuild, even if its property values changed.
                if (this.content != value)
                {
                    this.content = value;

                    this.SetDisplayContent();

                    this.InvokePropertyChanged("HasFixedContent");
                    this.InvokePropertyChanged("HasExpandableContent");
                    this.InvokePropertyChanged("FixedContent");
                    this.InvokePropertyChanged("ExpandableContent");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the dialog has content to display unconditionally (after the info message).
        /// </summary>
        public bool HasFixedContent { get; private set; }

        /// <summary>
        /// Gets content which is displayed unconditionally (after the info message).
        /// </summary>
        public KeyValueListViewModel FixedContent { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the dialog has content to display on demand, via the expand button.
        /// </summary>
        public bool HasExpandableContent { get; private set; }

        /// <summary>
        /// Gets content which is displayed when the more info button is clicked.
        /// </summary>
        public KeyValueListViewModel ExpandableContent { get; private set; }

        /// <summary>
        /// Gets an item sized to the widest expandable content, for reserving its space.
        /// </summary>
        public KeyValueListViewModel ExpandableContentPlaceholder { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets the displayable content using the defaut presentation format
        /// based on the property values of the data to display
        /// </summary>
        private void SetDisplayContent()
        {
            this.FixedContent.Clear();
            this.ExpandableContent.Clear();

            // Null content empties both lists and hides both sections.
            if (this.content == null)
            {
                this.HasFixedContent = false;
                this.HasExpandableContent = false;
                return;
            }

            // A null or empty list of names hides the fixed section.
            this.HasFixedContent = this.content.FixedContentPropertyNames != null && this.content.FixedContentPropertyNames.Count > 0;

            if (this.HasFixedContent)
            {
                foreach (string contentKey in this.content.FixedContentPropertyNames)
                {
                    // Each name is looked up as a property of the content's runtime type. An
                    // unknown name still gets a row, with the name itself as the key and an empty
                    // value.
                    string displayName = this.GetDisplayName(contentKey);
                    string displayValue = this.GetDisplayValue(contentKey);

                    this.FixedContent.AddItem(displayName, displayValue);
                }

                this.FixedContent.ShowColumnTitles = this.content.ShowFixedContentTitles;
                this.FixedContent.KeyTitle = this.content.FixedContentKeyTitle;
                this.FixedContent.ValueTitle = this.content.FixedContentValueTitle;
            }

            // A null or empty list of names hides the expandable section and skips the placeholder
            // measurement.
            this.HasExpandableContent = this.content.ExpandableContentPropertyNames != null && this.content.ExpandableContentPropertyNames.Count > 0;

            if (this.HasExpandableContent)
            {
                foreach (string contentKey in this.content.ExpandableContentPropertyNames)
                {
                    string displayName = this.GetDisplayName(contentKey);
                    string displayValue = this.GetDisplayValue(contentKey);

                    this.ExpandableContent.AddItem(displayName, displayValue);
                }

                this.ExpandableContent.ShowColumnTitles = this.content.ShowExpandableContentTitles;
                this.ExpandableContent.KeyTitle = this.content.ExpandableContentKeyTitle;
                this.ExpandableContent.ValueTitle = this.content.ExpandableContentValueTitle;

                // Runs after the titles are set, because the placeholder measures KeyTitle and
                // ValueTitle when ShowColumnTitles is true.
                this.SetExpandableContentPlaceholder();
            }
        }

        /// <summary>
        /// This method returns the display name based on the property name
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Display name.</returns>
        private string GetDisplayName(string propertyName)
        {
            // get the property
            var propertyInfo = this.content.GetType().GetProperty(propertyName);

            // GetType gives the runtime type, so properties declared on a derived content class
            // are found. A missing property leaves the property name as the label.
            string displayName = propertyName;

            if (propertyInfo != null)
            {
                // get the custom attributes
                object[] customAttributes = propertyInfo.GetCustomAttributes(true);

                // Look for the first DisplayName attribute only
                foreach (var attribute in customAttributes)
                {
                    // Inherited attributes are included, and a subclass of DisplayNameAttribute
                    // also matches. The first match wins.
                    if (attribute is DisplayNameAttribute)
                    {
                        displayName = ((DisplayNameAttribute)attribute).DisplayName;
                        break;
                    }
                }
            }

            return displayName;
        }

        /// <summary>
        /// Gets the display value
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <returns>Display value.</returns>
        private string GetDisplayValue(string propertyName)
        {
            // Missing properties and null values both show as an empty string, so no row value is
            // ever null.
            string displayValue = string.Empty;

            // get the property
            var propertyInfo = this.content.GetType().GetProperty(propertyName);

            if (propertyInfo != null)
            {
                // get the value from the property info
                var value = propertyInfo.GetValue(this.content, null);

                if (value != null)
                {
                    return value.ToString();
                }
                else
                {
                    return displayValue;
                }
            }

            return displayValue;
        }

        /// <summary>
        /// Sets the expandable content placeholder item
        /// </summary>
        private void SetExpandableContentPlaceholder()
        {
            // Widths start at zero, so with no titles and no rows the placeholder has an empty key
            // and value.
            double maxKeyWidth = 0;
            string placeholderKey = string.Empty;
            double maxValueWidth = 0;
            string placeholderValue = string.Empty;

            var culture = CultureInfo.CurrentUICulture;
            // Keys, values and titles are all measured with the key font weight at one size, so
            // their widths compare like for like.
            Typeface tf = new Typeface(UIFonts.BaseFont, FontStyles.Normal, this.ExpandableContent.KeyFontWeight, FontStretches.Normal);

            // Column titles seed the maxima, so the placeholder is never narrower than the titles.
            // Both titles must be non-null here, since FormattedText rejects null text.
            if (this.ExpandableContent.ShowColumnTitles)
            {
                // Measure the key column title
                var keyColumnTitle = new FormattedText(
                    this.ExpandableContent.KeyTitle,
                    culture,
                    FlowDirection.LeftToRight,
                    tf,
                    11,
                    Brushes.Black);

                maxKeyWidth = keyColumnTitle.Width;
                placeholderKey = this.ExpandableContent.KeyTitle;

                // Measure the value column title
                var valueColumnTitle = new FormattedText(
                    this.ExpandableContent.ValueTitle,
                    culture,
                    FlowDirection.LeftToRight,
                    tf,
                    11,
                    Brushes.Black);

                maxValueWidth = valueColumnTitle.Width;
                placeholderValue = this.ExpandableContent.ValueTitle;
            }

            foreach (var item in this.ExpandableContent.Items)
            {
                var key = new FormattedText(
                    item.Key,
                    CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    tf,
                    11,
                    Brushes.Black);

                // The comparison is strictly greater, so among equal widths the earlier text is
                // kept.
                if (key.Width > maxKeyWidth)
                {
                    maxKeyWidth = key.Width;
                    placeholderKey = item.Key;
                }

                var value = new FormattedText(
                    item.Value,
                    CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    tf,
                    11,
                    Brushes.Black);

                // Key and value are chosen independently and may come from different rows. For
                // example, with rows (Code, a long message) and (Description, x), and Description
                // measuring wider than Code, the placeholder is (Description, a long message).
                if (value.Width > maxValueWidth)
                {
                    maxValueWidth = value.Width;
                    placeholderValue = item.Value;
                }
            }

            // The widest texts also become the titles, so the title row reserves as much width as
            // the single placeholder row.
            var placeholderContent = new KeyValueListViewModel()
            {
                KeyTitle = placeholderKey,
                ValueTitle = placeholderValue,
                ShowColumnTitles = this.ExpandableContent.ShowColumnTitles
            };

            placeholderContent.AddItem(placeholderKey, placeholderValue);

            // Replaced on every rebuild of the expandable content.
            this.ExpandableContentPlaceholder = placeholderContent;
        }
        #endregion Methods
    }
}
