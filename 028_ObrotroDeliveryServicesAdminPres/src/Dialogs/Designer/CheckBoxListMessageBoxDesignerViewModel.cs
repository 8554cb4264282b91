namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer
{
    #region Using Directives

    using System.ComponentModel;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

    #endregion Using Directives

    /// <summary>
    /// A view model class for dialog boxes with checkbox lists displayed so that it can be loaded and viewed in the designer
    /// </summary>
    [Localizable(false)]
    internal class CheckBoxListMessageBoxDesignerViewModel : CheckBoxListMessageBoxViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CheckBoxListMessageBoxDesignerViewModel class.
        /// </summary>
        public CheckBoxListMessageBoxDesignerViewModel()
            : this(null)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the CheckBoxListMessageBoxDesignerViewModel class.
        /// </summary>
        public CheckBoxListMessageBoxDesignerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // WindowTitle is stored before any View exists, so it reaches a window only once View
            // is assigned.
            this.WindowTitle = "Window Title";
            this.Title = "The title";
            this.Description = "The description";
            this.OkText = "Oui";
            this.CancelText = "Non";
            this.InfoMessageIcon = Icon.Information;
            // The text is trimmed on assignment. It is non-empty, so HasInfoMessage is true and
            // the info area shows.
            this.InfoMessageText = "This is some information text.  If there's a lot of it then it will wrap onto " +
                                   "multiple lines.  If no text is set then the icon and label are not shown.";

            var items = new List<object>
                {
                    new OlympicCity(){ City = "London", Country = "England", Year = 2012, NotDisplayed = "Bla"},
                    new OlympicCity(){ City = "Vancouver", Country = "Canada", Year = 2010, NotDisplayed = "Bla"},
                    new OlympicCity(){ City = "Beijing", Country = "China", Year = 2008, NotDisplayed = "Bla"},
                    new OlympicCity(){ City = "Torino", Country = "Italy", Year = 2006, NotDisplayed = "Whatever"}
                };

            // Items is set last. It builds the headers and rows from the first OlympicCity, and OK
            // stays disabled until a row is checked.
            this.Items = items;
        }

        #endregion Constructors
    }

    /// <summary>
    /// Internal class just for testing a list display - not localiseable
    /// </summary>
    class OlympicCity
    {
        [DisplayName("Host City")]
        public string City { get; set; }
        [DisplayName("Country")]
        public string Country { get; set; }
        [DisplayName("Year Hosted")]
        public int Year { get; set; }

        /// <summary>
        /// This property has no DisplayName attribute, unlike the other properties.
        /// </summary>
        public string NotDisplayed { get; set; }
    }
}
