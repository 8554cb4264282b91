namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    #region Using Directives

    using System.Windows;

    using Obrotro.Console.CommonControls.DazzleResources;
    using Obrotro.DeliveryServices.Admin.Utils;
    #endregion Using Directives

    /// <summary>
    /// A dialog box which displays a custom message box
    /// </summary>
    public class CustomMessageBoxControl : MMCOkCancelDialog<CustomMessageBoxViewModel>
    {
        #region Fields

        /// <summary>
        /// Identifies the ViewModel dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(CustomMessageBoxViewModel), typeof(CustomMessageBoxControl), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Parent dependency property.
        /// </summary>
        public static readonly DependencyProperty ParentProperty =
            DependencyProperty.Register("Parent", typeof(IMmcDialogView), typeof(CustomMessageBoxControl), new PropertyMetadata(null));

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="CustomMessageBoxControl"/> class.
        /// </summary>
        static CustomMessageBoxControl()
        {
            // Points the default style key at this type, so the theme style for
            // CustomMessageBoxControl is used instead of the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomMessageBoxControl), new FrameworkPropertyMetadata(typeof(CustomMessageBoxControl)));
        }

        /// <summary>
        /// Initializes a new instance of the CustomMessageBoxControl class.
        /// </summary>
        public CustomMessageBoxControl()
        {
            this.ViewModel = IoC.Resolve<CustomMessageBoxViewModel>();
            // The data context is the same instance as ViewModel, so the bindings and the methods
            // below work on one view model.
            this.DataContext = this.ViewModel;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the MMC dialog Parent that this dialog is displayed in.
        /// </summary>
        public IMmcDialogView Parent
        {
            get { return (IMmcDialogView)GetValue(ParentProperty); }
            set { SetValue(ParentProperty, value); }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// This wrapper method sets the parent of this dialog via the property.
        /// </summary>
        /// <param name="parent">Parent MMC view.</param>
        public void SetParent(IMmcDialogView parent)
        {
            // Assigning View is what attaches the busy close guard and applies the view model's
            // window title.
            this.ViewModel.View = parent;
        }

        /// <summary>
        /// Sets the title, message and button values to display.
        /// </summary>
        /// <param name="title">Window title.</param>
        /// <param name="message">Message to display.</param>
        /// <param name="okText">OK button text.  If empty, the default 'OK' is used.</param>
        /// <param name="button">Button flag.</param>
        /// <param name="icon">Icon flag.</param>
        public void SetMessage(string title, string message, string okText, CustomMessageBoxButton button, CustomMessageBoxIcon icon)
        {
            // Title is the heading inside the dialog. The window caption comes from WindowTitle,
            // which is not set here.
            this.ViewModel.Title = title;
            this.ViewModel.Message = message;
            this.ViewModel.Icon = icon;

            // A null or empty okText keeps the view model's current OK text, which defaults to the
            // resource OK text.
            if (!string.IsNullOrEmpty(okText))
            {
                this.ViewModel.OkText = okText;
            }

            this.SetViewModelButtons(button);
        }

        /// <summary>
        /// Sets the Ok and Cancel button values according to the selection of MessageBoxButton.
        /// </summary>
        /// <param name="button">MessageBoxButton to display.</param>
        private void SetViewModelButtons(CustomMessageBoxButton button)
        {
            // Only OKCancel shows Cancel. Every other value, including any not listed here, shows
            // OK alone.
            switch (button)
            {
                case (CustomMessageBoxButton.OKCancel):
                    this.ViewModel.OkButtonVisibility = Visibility.Visible;
                    this.ViewModel.CancelButtonVisibility = Visibility.Visible;
                    break;
                default:
                    this.ViewModel.OkButtonVisibility = Visibility.Visible;
                    this.ViewModel.CancelButtonVisibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion
    }
}
