namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox
{
    /// <summary>
    /// A message box whose details the user can expand.
    /// </summary>
    public partial class ExpandableMessageBox : MMCOkCancelDialog<ExpandableMessageBoxViewModel>
    {
        public ExpandableMessageBox()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
