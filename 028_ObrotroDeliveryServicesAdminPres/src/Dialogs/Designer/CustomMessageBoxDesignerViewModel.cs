namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer
{
    #region Using Directives
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    #endregion Using Directives

    /// <summary>
    /// A custom message box view model so that it can be loaded and viewed in the designer.
    /// </summary>
    [Localizable(false)]
    internal class CustomMessageBoxDesignerViewModel : CustomMessageBoxViewModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CustomMessageBoxDesignerViewModel class.
        /// </summary>
        public CustomMessageBoxDesignerViewModel()
            : this(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the CustomMessageBoxDesignerViewModel class.
        /// </summary>
        public CustomMessageBoxDesignerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // Title fills the heading inside the box. WindowTitle stays unset, so the window
            // caption is left unchanged when a view is attached.
            this.Title = "This is the title";
            this.Message = "This is the message.";
            this.Icon = CustomMessageBoxIcon.Info;
        }
        #endregion Constructors        
    }
}
