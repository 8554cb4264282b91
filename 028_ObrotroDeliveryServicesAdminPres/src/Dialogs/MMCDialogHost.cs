namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Obrotro.Console.CommonControls.DazzleResources;

    /// <summary>
    /// The Windows Forms dialog that the console shows for a WPF OK/Cancel dialog body: the body
    /// fills the form, and its view model closes the form through IMmcDialogView.
    /// </summary>
    /// <typeparam name="TControl">The dialog body.</typeparam>
    /// <typeparam name="TViewModel">The body's view model.</typeparam>
    public class MMCDialogHost<TControl, TViewModel> : MMCDialogFormBase, IMmcDialogView
        where TControl : MMCOkCancelDialog<TViewModel>, new()
        where TViewModel : DialogViewModelBase
    {
        private readonly TControl control;

        public MMCDialogHost()
        {
            control = new TControl();

            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(new ElementHost { AutoSize = true, Dock = DockStyle.Fill, Child = control });

            ViewModel.View = this;
        }

        /// <summary>
        /// Gets the view model of the dialog body.
        /// </summary>
        public TViewModel ViewModel
        {
            get { return control.ViewModel; }
        }

        /// <summary>
        /// Gets the dialog body.
        /// </summary>
        public TControl Control
        {
            get { return control; }
        }

        Form IMmcDialogView.Window
        {
            get { return this; }
        }
    }
}
