namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    /// <summary>
    /// A message box that asks the user to check items of a list.
    /// </summary>
    public partial class CheckBoxListMessageBox : MMCOkCancelDialog<CheckBoxListMessageBoxViewModel>
    {
        public CheckBoxListMessageBox()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
